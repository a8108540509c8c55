/*
 * Completion arguments for command write jobs. They add nothing to the base, which checks that
 * results and values are non-empty and of equal length.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonCommandWriteJobCompletedArgs :
        MonWriteJobCompletedArgs
    {
        #region ctor

        public MonCommandWriteJobCompletedArgs(IMonRuntimeDeviceBase device,
            MonRuntimeValueStatus[] results,
            DateTime[] timestamps,
            object[] values)
            : base(device, results, timestamps, values)
        {
        }
        #endregion
    }
}
