/*
 * Tag write job that adds an update rate and an address array to the values held by MonWriteJob,
 * and turns completion data into MonTagWriteJobCompletedArgs for the callback. The aggregated
 * write service reads Addresses by the same index as Values, Results and Timestamps, so the arrays
 * are expected to line up.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonTagWriteJob<TAddress> : MonWriteJob<MonTagWriteJobCompletedArgs>
        where TAddress : IMonDataAddressPrototype
    {
        #region Constructors

        public MonTagWriteJob(
            MonWriteJobCompletedCallback<MonTagWriteJobCompletedArgs> callback,
            uint updateRate,
            object[] values,
            [NotNull] TAddress[] addresses)
            : base(callback, values)
        {

            UpdateRate = updateRate;
            // Addresses is required, but its length is not checked against the values.
            Addresses = addresses ?? throw new ArgumentNullException(nameof(addresses));
        }

        #endregion

        #region Protected methods

        protected override MonTagWriteJobCompletedArgs CreateCallbackArgs(
            IMonRuntimeDeviceBase device, 
            MonRuntimeValueStatus[] results,
            DateTime[] timestamps, 
            object[] actualValues)
        {
            return new MonTagWriteJobCompletedArgs(device, results, timestamps, actualValues);
        }

        #endregion

        #region Properties

        public uint UpdateRate { get; }
        public TAddress[] Addresses { get; }

        #endregion
    }

    /// <summary>
    /// Adds nothing to MonWriteJobCompletedArgs, but gives tag jobs their own callback argument
    /// type.
    /// </summary>
    public class MonTagWriteJobCompletedArgs : MonWriteJobCompletedArgs
    {
        #region Constructors

        public MonTagWriteJobCompletedArgs(
            IMonRuntimeDeviceBase device,
            MonRuntimeValueStatus[] results, 
            DateTime[] timestamps, 
            object[] values) 
            : base(device, results, timestamps, values)
        {
        }

        #endregion
    }
}
