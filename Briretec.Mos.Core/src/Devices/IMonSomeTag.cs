/*
 * Runtime data source whose UpdateState takes a non-null device, change arguments and a queued
 * task to wait for, and returns a queued task.
 */
using Briretec.Mos.Core.DataSources.Runtime;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Devices
{
    public interface IMonSomeTag : IMonRuntimeDataSource
    {
        MonTagValueChangedQueuedTask UpdateState(
            [NotNull] IMonRuntimeDeviceBase device,
            MonTagValueChangedArgs args,
            MonTagValueChangedQueuedTask waitBeforeRun);
    }
}
