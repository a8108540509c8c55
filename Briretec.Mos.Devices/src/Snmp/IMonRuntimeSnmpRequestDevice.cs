using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// The runtime of an SNMP agent polled by requests.
    /// </summary>
    public interface IMonRuntimeSnmpRequestDevice : IMonRuntimePrimaryDevice
    {
    }
}
