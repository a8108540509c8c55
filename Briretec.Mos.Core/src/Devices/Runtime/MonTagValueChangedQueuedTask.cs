using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// A queued task that hands the values a device read for one address to a tag. The sender of
    /// the iteration is the runtime device, its event args are the changed values, and its
    /// handlers apply them to the tag. A tag returns the task from UpdateState so the next update
    /// can be queued to run after it.
    /// </summary>
    public sealed class MonTagValueChangedQueuedTask : MonQueuedTask<MonEventTaskIteration<MonTagValueChangedArgs>>
    {
        public MonTagValueChangedQueuedTask(
            [NotNull] IMonTaskProducer producer,
            [NotNull] IMonRuntimeDeviceBase device,
            [NotNull] MonTagValueChangedArgs args,
            [NotNull] IEnumerable<EventHandler<MonTagValueChangedArgs>> handlers,
            [CanBeNull] Action<MonQueuedCompleteCallbackArgs<MonEventTaskIteration<MonTagValueChangedArgs>>> completeCallback)
            : base(producer, new MonEventTaskIteration<MonTagValueChangedArgs>(
                    device ?? throw new ArgumentNullException(nameof(device)),
                    args ?? throw new ArgumentNullException(nameof(args)),
                    handlers),
                completeCallback)
        {
            Args = args;
        }

        /// <summary>
        /// The address and the values read for it.
        /// </summary>
        public MonTagValueChangedArgs Args { get; }

        protected override void DoIteration(MonEventTaskIteration<MonTagValueChangedArgs> iteration)
        {
            foreach (var handler in iteration.InvocationList)
            {
                handler(iteration.Sender, iteration.EventArgs);
            }
        }

        public override string GetDisplayDetails()
        {
            return (Producer as IMonRuntimeObject)?.GetId(MonRuntimeStateType.Current)?.ToString()
                   + ", address = " + Args.Address;
        }
    }
}
