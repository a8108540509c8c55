/*
 * Base of the arguments handed to a write job's callback: the device plus the results, timestamps
 * and values arrays. The arrays are stored as given, so coming from MonWriteJob they are the job's
 * own arrays rather than snapshots.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public abstract class MonWriteJobCompletedArgs
    {
        #region ctor

        protected MonWriteJobCompletedArgs(
            [NotNull] IMonRuntimeDeviceBase device,
            [NotNull] MonRuntimeValueStatus[] results,
            [NotNull] DateTime[] timestamps,
            [NotNull] object[] values
        )
        {
            Device = device ?? throw new ArgumentNullException(nameof(device));
            Results = results ?? throw new ArgumentNullException(nameof(results));
            Timestamps = timestamps ?? throw new ArgumentNullException(nameof(timestamps));
            Values = values ?? throw new ArgumentNullException(nameof(values));

            // Results must be non-empty and match values in length; the timestamps length is not
            // checked. For example, two values with one result throw ArgumentException.
            if ( results.Length != values.Length || results.Length == 0 )
            {
                throw new ArgumentException(nameof(results));
            }
        }
        #endregion

        #region Properties

        public IMonRuntimeDeviceBase Device { get; }

        public MonRuntimeValueStatus[] Results { get;  }

        public DateTime[] Timestamps { get; }

        public object[] Values { get; }
        #endregion
    }
}
