using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.Scripts;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Tests.CoreRuntime;
using Xunit;

namespace Briretec.Mos.Tests.Core.Scripts
{
    /// <summary>
    /// A periodic trigger registers its interval with the task dispatcher, which fires it once the
    /// interval has passed since its last firing and runs the trigger's expression.
    /// </summary>
    public class MonPeriodicTriggerTests
    {
        /// <summary>
        /// The coarsest step of the uptime clock (Environment.TickCount64) in milliseconds.
        /// </summary>
        private const double ClockTick = 10;

        /// <summary>
        /// Counts its runs in a global of its engine.
        /// </summary>
        private const string CountingCode = "globalThis.runs = (globalThis.runs || 0) + 1; return globalThis.runs;";

        private static MonExpression CreateExpression(MonTestServerContext context, string id, params uint[] intervals)
        {
            var expression = context.ScriptManager.CreateExpression(new MonTextId(id));
            expression.DataType = MonDataType.Double;
            expression.Code = CountingCode;
            for (int i = 0; i < intervals.Length; i++)
            {
                expression.AddPeriodicTrigger(new MonTextId("tick" + i), intervals[i]);
            }
            return expression;
        }

        private static MonRuntimeExpression Runtime(MonTestServerContext context, MonExpression expression)
        {
            Assert.True(context.RuntimeContext.TryGetObject(expression.Stamp, out MonRuntimeExpression runtime));
            return runtime;
        }

        /// <summary>
        /// The states of the next runs of the expression.
        /// </summary>
        private static MonFinalValueState[] Collect(MonRuntimeExpression expression, int count)
        {
            var states = new ConcurrentQueue<MonFinalValueState>();
            using var enough = new ManualResetEventSlim();
            EventHandler<MonDataSourceValuesChanged> handler = (sender, e) =>
            {
                foreach (var state in e.Values) states.Enqueue(state);
                if (states.Count >= count) enough.Set();
            };
            expression.ValueChanged += handler;
            try
            {
                Assert.True(enough.Wait(TimeSpan.FromSeconds(10)), "The expression ran " + states.Count + " times.");
            }
            finally
            {
                expression.ValueChanged -= handler;
            }
            return states.Take(count).ToArray();
        }

        [Fact]
        public void TheExpressionRunsOnceEveryInterval()
        {
            using var context = MonTestServerContext.Create();
            MonExpression expression = null;
            context.Edit(() => expression = CreateExpression(context, "E1", 100));

            context.StartRuntime();
            var runtime = Runtime(context, expression);
            var states = Collect(runtime, 4);

            Assert.Equal(100u, runtime.UpdateRate);
            var listener = Assert.Single(context.RuntimeContext.TaskDispatcher.Timers[100].Listeners);
            Assert.Equal("tick0", Assert.IsType<MonRuntimePeriodicTrigger>(listener).Label);
            double first = (double)states[0].ActualValue;
            for (int i = 1; i < states.Length; i++)
            {
                Assert.Equal(first + i, (double)states[i].ActualValue);
                // The next firing is due an interval after the last one; the uptime clock the
                // dispatcher reads moves in ticks of a few milliseconds.
                Assert.InRange((states[i].UtcTime - states[i - 1].UtcTime).TotalMilliseconds, 100 - ClockTick, 10000);
            }
        }

        [Fact]
        public void TheFastestTriggerSetsTheRateAndEachIntervalFires()
        {
            using var context = MonTestServerContext.Create();
            MonExpression expression = null;
            context.Edit(() => expression = CreateExpression(context, "E1", 60000, 50));

            context.StartRuntime();
            var runtime = Runtime(context, expression);

            Assert.Equal(50u, runtime.UpdateRate);
            Assert.Equal(new uint[] { 50, 60000 }, context.RuntimeContext.TaskDispatcher.Timers.Keys.OrderBy(x => x));
            // The slow trigger is not due for a minute: the runs come from the fast one.
            var states = Collect(runtime, 3);
            Assert.InRange((states[2].UtcTime - states[1].UtcTime).TotalMilliseconds, 50 - ClockTick, 10000);
        }

        [Fact]
        public void TheExpressionRunsAgainAfterTheDispatcherRestarts()
        {
            using var context = MonTestServerContext.Create();
            MonExpression expression = null;
            context.Edit(() => expression = CreateExpression(context, "E1"));

            context.StartRuntime();
            context.RuntimeContext.TaskDispatcher.Stop();
            context.RuntimeContext.TaskDispatcher.Start();

            using var done = new ManualResetEventSlim();
            MonRuntScriptArgs args = new("manual", true, DateTime.UtcNow, false);
            Runtime(context, expression).RunScript(args, _ => done.Set());
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(args.ServiceResult.IsGood());
        }

        [Fact]
        public void TriggersOfOneIntervalShareOneTimer()
        {
            using var context = MonTestServerContext.Create();
            MonExpression e1 = null, e2 = null;
            context.Edit(() =>
            {
                e1 = CreateExpression(context, "E1", 100);
                e2 = CreateExpression(context, "E2", 100);
            });

            context.StartRuntime();

            var timer = Assert.Single(context.RuntimeContext.TaskDispatcher.Timers);
            Assert.Equal(100u, timer.Key);
            Assert.Equal(2, timer.Value.Listeners.Count);
            Collect(Runtime(context, e1), 2);
            Collect(Runtime(context, e2), 2);
        }
    }
}
