/*
 * Registers a periodic trigger with the task dispatcher and runs the parent expression's script on
 * each elapsed tick. UpdateSnapshotCore flags a period change on the first snapshot or when the
 * interval differs. FinalActionCore then re-registers the listener with the new interval and asks
 * the parent to recheck its update rate.
 */
using System.Collections.Immutable;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Validation;
using NLog;

namespace Briretec.Mos.Core.Scripts.Runtime
{
    public sealed class MonRuntimePeriodicTrigger : MonRuntimeExpressionTrigger<MonPeriodicTrigger, MonPeriodicTriggerPrototype>, IMonTimeSchedulerListener
    {
        private bool _periodModified;

        public MonRuntimePeriodicTrigger(MonPeriodicTrigger creator)
            : base(creator)
        {
        }

        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
            RuntimeContext.TaskDispatcher.RemoveListener(this);
        }

        protected override void UpdateSnapshotCore(
            MonPeriodicTrigger creator,
            MonPeriodicTriggerPrototype prevPrototype,
            MonPeriodicTriggerPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // A null prevPrototype means this is the first snapshot, so the listener gets
            // registered even without an interval change.
            if (prevPrototype is null || prevPrototype.Interval != curPrototype.Interval)
                _periodModified = true;
        }

        protected override void FinalActionCore()
        {
            base.FinalActionCore();

            GetKnownState(MonRuntimeStateType.Current, out MonPeriodicTriggerPrototype prototype);

            if (_periodModified)
            {
                // Removing before adding drops the registration for the old interval before the
                // new one is made.
                RuntimeContext.TaskDispatcher.RemoveListener(this);

                RuntimeContext.TaskDispatcher.AddListener(
                    prototype.Interval,
                    this);

                if (Parent is IMonRuntimeExpression expression)
                {
                    expression.CheckUpdateRate();
                }
            }

            _periodModified = false;
        }

        public void TimeElapsed(MonTimeSchedulerElapsedArgs args)
        {
            if ((Parent is IMonRuntimeExpression expr))
            {
                // Uses the scheduler's signal time rather than the clock, and runs synchronously
                // and not as init.
                MonRuntScriptArgs scriptArgs = new(Label, false, args.SignalTime, false);
                expr.RunScript(scriptArgs);
            }
        }

        public bool RaiseAsync => true;

        public override uint UpdateRate
        {
            get
            {
                // Read from the current prototype on every call, so there is no cached interval to
                // fall out of date.
                GetKnownState(MonRuntimeStateType.Current, out MonPeriodicTriggerPrototype prototype);
                return prototype.Interval;
            }
        }
    }
}
