using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// The runtime of an SNMP trap receiver.
    /// </summary>
    public interface IMonRuntimeSnmpTrapDevice : IMonRuntimePrimaryDevice
    {
    }
}
