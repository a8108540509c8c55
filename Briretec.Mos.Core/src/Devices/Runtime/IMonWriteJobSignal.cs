/*
 * Disposable write-job signal offering a synchronous wait for completion.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonWriteJobSignal : IDisposable
    {
        void WaitForCompletion();
    }
}
