/*
 * Abstract base that requires a non-null statistic property for the longest polling duration and
 * exposes it read-only to derived bundles.
 */
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public abstract class MonBlockDeviceBundle
    {
        protected MonBlockDeviceBundle(MonRuntimeStatisticProperty maxPollingDuration)
        {
            MaxPollingDuration = maxPollingDuration ?? throw new System.ArgumentNullException(nameof(maxPollingDuration));
        }

        public MonRuntimeStatisticProperty MaxPollingDuration { get; private set; }
    }
}
