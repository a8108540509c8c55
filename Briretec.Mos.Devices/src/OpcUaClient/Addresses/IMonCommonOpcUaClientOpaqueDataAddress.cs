/*
 * OPC UA client address identified by raw bytes, bound at index 2 like the other address kinds,
 * which differ only in the type of Address.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.ComponentModel;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    using Briretec.Mos.Core.DataAddress;
    using Briretec.Mos.Core.DataModel;

    [Contracts]
    public interface IMonCommonOpcUaClientOpaqueDataAddress : IMonCommonOpcUaClientDataAddress
    {
        [VerboseName]
        [BindableProperty(Index = 2)]
        byte[] Address { get; set; }
    }
}
