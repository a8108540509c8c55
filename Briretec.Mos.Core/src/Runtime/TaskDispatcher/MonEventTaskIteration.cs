/*
 * Carries one raised event as a dispatcher iteration: the sender, the event arguments and the
 * handlers to call, so a queued task can replay the event later. Destroy drops all three
 * references.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Runtime.TaskDispatcher
{
    public class MonEventTaskIteration<TEventArgs> : MonTaskIterationBase
    {
        public MonEventTaskIteration(
            object sender,
            TEventArgs eventArgs,
            [NotNull] IEnumerable<EventHandler<TEventArgs>> invocationList)
        {
            Sender = sender;
            EventArgs = eventArgs;
            // Only the handler list is required; sender and event arguments may be null or
            // default.
            InvocationList = invocationList ?? throw new ArgumentNullException(nameof(invocationList));
        }

        public override void Destroy()
        {
            Sender = null;
            EventArgs = default(TEventArgs);
            InvocationList = null;
        }

        public object Sender { get; private set; }

        public TEventArgs EventArgs { get; private set; }

        public IEnumerable<EventHandler<TEventArgs>> InvocationList { get; private set; }
    }
}
