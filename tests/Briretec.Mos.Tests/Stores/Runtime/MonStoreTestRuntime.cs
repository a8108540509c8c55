using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Tests.CoreRuntime;
using Opc.Ua;
using Xunit;

namespace Briretec.Mos.Tests.Stores.Runtime
{
    /// <summary>
    /// A server runtime with one tag T1, one time series S1 that samples it and one store that
    /// keeps the series, as the server runs them: the runtimes come from the resolvers of
    /// Briretec.Mos.Core.Runtime and Briretec.Mos.Stores.Runtime, the store writes in its own loop and reads back through its history reader.
    /// </summary>
    internal sealed class MonStoreTestRuntime : IDisposable
    {
        private MonStoreTestRuntime(MonTestServerContext context, MonRuntimeTag tag, MonRuntimeTimeSeries series, IMonRuntimeStoreProvider store)
        {
            Context = context;
            Tag = tag;
            Series = series;
            Store = store;
        }

        public MonTestServerContext Context { get; }

        public MonRuntimeTag Tag { get; }

        public MonRuntimeTimeSeries Series { get; }

        public IMonRuntimeStoreProvider Store { get; }

        /// <summary>
        /// Starts the runtime of a store made and set up by the given calls.
        /// </summary>
        public static MonStoreTestRuntime Start<TStore>(Action<TStore> setUp) where TStore : IMonStoreProvider
        {
            var context = MonTestServerContext.Create();
            MonTag tag = null;
            TStore store = default;
            MonTimeSeries series = null;
            context.Edit(() =>
            {
                tag = context.TagManager.CreateTag(new MonTextId("T1"));
                tag.DataType = MonDataType.Double;
                store = context.StoreManager.CreateStoreProvider<TStore>(new MonTextId("Store"));
                store.WaitAfterWrite = 100;
                store.WaitAfterError = 500;
                setUp(store);
                series = context.TimeSeriesManager.CreateSeries(new MonTextId("S1"));
                series.DataSource = tag;
                series.StoreProvider = store;
            });

            context.StartRuntime();
            try
            {
                Assert.True(context.RuntimeContext.TryGetObject(tag.Stamp, out MonRuntimeTag runtimeTag));
                Assert.True(context.RuntimeContext.TryGetObject(series.Stamp, out MonRuntimeTimeSeries runtimeSeries));
                Assert.True(context.RuntimeContext.TryGetObject(store.Stamp, out IMonRuntimeStoreProvider runtimeStore));
                return new MonStoreTestRuntime(context, runtimeTag, runtimeSeries, runtimeStore);
            }
            catch
            {
                context.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Waits until the store has prepared the series: its samples are taken from then on.
        /// </summary>
        public void WaitUntilPrepared(TimeSpan timeout)
        {
            var agents = Store.GetType().GetProperty("ActivatedAgents");
            var deadline = DateTime.UtcNow + timeout;
            while (((System.Collections.ICollection) agents.GetValue(Store)).Count == 0)
            {
                Assert.True(DateTime.UtcNow < deadline, "The store did not prepare the series. Log: " + string.Join(" | ", Context.LogItems));
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Gives the tag the values at the times, one after another, so the series takes a sample
        /// of each; the store has prepared the series first.
        /// </summary>
        public void Sample(params (DateTime UtcTime, double Value)[] samples)
        {
            WaitUntilPrepared(TimeSpan.FromSeconds(30));
            foreach (var (utcTime, value) in samples)
            {
                Tag.SetValueAndRaiseWhenGood(value, value, MonValueStatus.Good, utcTime);
            }
        }

        /// <summary>
        /// Waits until the store has written the given number of samples.
        /// </summary>
        public void WaitForWrites(int samples, TimeSpan timeout)
        {
            var written = 0;
            var done = new ManualResetEventSlim();
            EventHandler<MonWriteDataEventArgs> handler = (s, e) =>
            {
                if (Interlocked.Add(ref written, e.TotalSamples) >= samples) done.Set();
            };
            Store.WriteDataEvent += handler;
            try
            {
                Assert.True(done.Wait(timeout), $"The store wrote {written} of {samples} samples. Log: {string.Join(" | ", Context.LogItems)}");
            }
            finally
            {
                Store.WriteDataEvent -= handler;
            }
        }

        /// <summary>
        /// Reads the raw history of the series between the times through the store, as the OPC UA
        /// server asks for it.
        /// </summary>
        public IList<DataValue> ReadHistory(DateTime fromUtc, DateTime toUtc)
        {
            var historian = (IMonRuntimeHistorian) Store;
            var parameters = MonReadHistoryParameters.Create(fromUtc, toUtc, MonReadHistoryParameters.UnspecifiedNumOfValues, false, null, CancellationToken.None);
            var groups = historian.BeginHistoryRead(parameters,
                new[] { (0, (IMonHistoryItemInfoProvider) Series, (Opc.Ua.Server.IAggregateCalculator) null, (MonHistoryContinuePoint) null) }).ToList();

            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (groups.Any(x => x.Result == null) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }

            var group = Assert.Single(groups);
            Assert.NotNull(group.Result);
            Assert.False(group.Result.HasError, group.Result.Error?.ToString() + " Log: " + string.Join(" | ", Context.LogItems));
            Assert.True(group.Result.TryGetData(0, out var data));
            return ((HistoryData) data.GetHistory()).DataValues;
        }

        /// <summary>
        /// A time of this second, to the millisecond, the precision the stores keep.
        /// </summary>
        public static DateTime Now()
        {
            var now = DateTime.UtcNow;
            return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}
