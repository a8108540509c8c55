/*
 * Write job with arrays of values, timestamps and result statuses; results are set wholesale with
 * an exception or per index, and InvokeCallback takes a device and a resetCountdown flag.
 */
using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonWriteJob
    {
        void InvokeCallback(IMonRuntimeDeviceBase device, bool resetCountdown);

        void SetResults(MonRuntimeValueStatus status, DateTime utcTime, Exception error);

        void SetCertainResult(int index, MonRuntimeValueStatus status, DateTime utcTime);

        void IncreaseCountdown();

        IMonWriteJobSignal GetSignal();

        object[] Values { get; }
        
        DateTime[] Timestamps { get; }
        
        MonRuntimeValueStatus[] Results { get; }
    }
}
