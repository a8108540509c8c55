/*
 * Base OPC UA client address: a common data address plus the bindable namespace index, a ushort
 * from 0 to 65535.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.ComponentModel;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    using Briretec.Mos.Core.DataAddress;

    [Contracts]
    public interface IMonCommonOpcUaClientDataAddress : IMonCommonDataAddress
    {
        [VerboseName]
        [BindableProperty(Index = 1)]
        ushort NamespaceIndex { get; set; }
    }
}
