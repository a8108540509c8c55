using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// A runtime device whose values are read in blocks by its controllers and obtainers.
    /// </summary>
    public interface IMonRuntimeBlockDevice : IMonRuntimeDeviceBase
    {
        /// <summary>
        /// Longest polling cycle so far, in milliseconds; block controllers raise it at the end of
        /// each cycle.
        /// </summary>
        MonRuntimeStatisticProperty<long> MaxPollingDurationRSP { get; }
    }
}
