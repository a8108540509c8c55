/*
 * Describes an SNMP trap address: its OID plus trap version and variable index.
 */
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Devices.Snmp.Addresses
{
    public interface IMonCommonSnmpTrapDataAddress : IMonCommonSnmpDataAddress
    {
        MonSnmpTrapVersion Version { get; set; }
        int VariableIndex { get; set; }
    }
}
