/*
 * Generic carrier for the arguments of a completion callback, set once through the constructor.
 */
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Runtime.TaskDispatcher
{
    public class MonQueuedCompleteCallbackArgs<TTaskArgs>
    {
        public MonQueuedCompleteCallbackArgs(TTaskArgs args)
        {
            Args = args; 
        }
    
    
        public TTaskArgs Args { get; }
    }
}
