using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.S7
{
    /// <summary>
    /// The runtime of a Siemens S7 Ethernet channel.
    /// </summary>
    public interface IMonS7EthernetRuntimeDevice : IMonRuntimePrimaryDevice
    {
    }
}
