/*
 * Completion arguments for command operations. It adds nothing to the base arguments and passes
 * every value straight through.
 */
using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime {
    public class MonCommandCompleteArgs : MonControlOperationCompleteArgs
    {
        public MonCommandCompleteArgs(IMonRuntimeDeviceBase device, MonRuntimeValueStatus operationStatus, object value,
            DateTime operationTimeUtc, Exception error = null) : base(device, operationStatus, value, operationTimeUtc, error)
        {
        }
    }
}
