/*
 * A queued task for expression evaluation. When DoIteration is called with its MonRuntScriptArgs,
 * it hands them to the action given at construction, and the optional completion callback goes to
 * the base.
 */
using System;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Runtime.Scripts
{
	public class MonExecuteExpressionQueuedTask: MonQueuedTask<MonRuntScriptArgs>
    {
        private readonly Action<MonRuntScriptArgs> _action;



        public MonExecuteExpressionQueuedTask(
                IMonTaskProducer producer, 
                [NotNull] Action<MonRuntScriptArgs> action, 
                MonRuntScriptArgs iteration,
                [CanBeNull] Action<MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>> completeCallback): base(producer, iteration, completeCallback)
        {
            // A null action fails at construction, so every later DoIteration has an action to
            // call.
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        protected override void DoIteration(MonRuntScriptArgs iteration)
        {
            _action?.Invoke(iteration);
        }

	    public override string GetDisplayDetails()
	    {
	        // Assumes the producer is a MonRuntimeExpression and yields text of the form "<id>,
	        // trigger = <TriggerId>".
	        return ((MonRuntimeExpression) Producer).GetId()?.ToString() + ", trigger = " + Iteration.TriggerId;
	    }
    }
}
