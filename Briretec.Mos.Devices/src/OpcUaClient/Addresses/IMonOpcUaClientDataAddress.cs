/*
 * Joins the OPC UA client address with the base data address and exposes a get-only address type
 * kept out of JSON. The collection attribute names the four tag lists of the internal device
 * through nameof, so renaming one of those members breaks compilation here.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel.ComponentModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    using Briretec.Mos.Core.DataAddress;

    [Contracts]
    [VisiblePropertyCollections(VisiblePropertyCollectionOptions.InDevice, nameof(IMonCommonOpcUaClientDeviceInternal.OpcUaClientNumericTags), nameof(IMonCommonOpcUaClientDeviceInternal.OpcUaClientStringTags), nameof(IMonCommonOpcUaClientDeviceInternal.OpcUaClientGuidTags), nameof(IMonCommonOpcUaClientDeviceInternal.OpcUaClientOpaqueTags))]
    public interface IMonOpcUaClientDataAddress : IMonCommonOpcUaClientDataAddress, IMonDataAddressBase
    {
        [BindableProperty(Index = 3)]
        [JsonIgnore]
        MonOpcUaClientDataAddressSortOrder OpcUaClientDataAddressType { get; }
    }
}
