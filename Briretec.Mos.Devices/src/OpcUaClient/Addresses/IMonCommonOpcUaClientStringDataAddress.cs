/*
 * OPC UA client address identified by a string, bound at index 2 like the numeric, Guid and opaque
 * kinds.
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
    public interface IMonCommonOpcUaClientStringDataAddress : IMonCommonOpcUaClientDataAddress
    {
        [VerboseName]
        [BindableProperty(Index = 2)]
        string Address { get; set; }
    }
}
