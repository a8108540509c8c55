using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Contract for signaling the completion of operation
    /// </summary>
    public interface IMonControlOperationSignal : IDisposable
    {
        /// <summary>
        /// Blocks current thread until the operation is completed
        /// </summary>
        /// <remarks>Must return immediately after completion</remarks>
        void WaitForCompletion();
    }
}
