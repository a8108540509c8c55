/*
 * OPC UA client address identified by a Guid, bound at index 2 after the inherited namespace index
 * at 1.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.ComponentModel;
using Briretec.Mos.Core.Validation;

using System;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    [Contracts]
    public interface IMonCommonOpcUaClientGuidDataAddress : IMonCommonOpcUaClientDataAddress
    {
        [VerboseName]
        [BindableProperty(Index = 2)]
        Guid Address { get; set; }
    }
}
