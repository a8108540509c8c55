using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// A basic service writing values to a device
    /// </summary>
    public interface IMonWriteServiceBase
    {
        /// <summary>
        /// Occurs when writing of a block has been completed
        /// </summary>
        event EventHandler<MonBlockWriteCompletedEventArgs> BlockWritingCompleted;

        /// <summary>
        /// Writes values to the specified tags
        /// </summary>
        /// <param name="tags">The tags to write</param>
        /// <param name="addresses">The data addresses of the tags</param>
        /// <param name="values">The values to write</param>
        /// <param name="updateRate">The update rate</param>
        /// <returns>The final states of the written values</returns>
        MonFinalValueState[] WriteMultipleTags(IEnumerable<MonRuntimeTag> tags, IEnumerable<IMonDataAddressPrototype> addresses,
            IEnumerable<object> values, uint updateRate);

        /// <summary>
        /// Executes the specified command
        /// </summary>
        /// <param name="callback">The callback invoked when the job is completed</param>
        /// <param name="value">The command value</param>
        /// <param name="command">The command to execute</param>
        /// <returns>A signal of the write job</returns>
        IMonWriteJobSignal ExecuteCommand(MonWriteJobCompletedCallback<MonCommandWriteJobCompletedArgs> callback, object value,
            MonRuntimeCommandProperty command);

        /// <summary>
        /// Gets whether the service has a queued job
        /// </summary>
        bool HasQueuedJob { get; }
    }
}
