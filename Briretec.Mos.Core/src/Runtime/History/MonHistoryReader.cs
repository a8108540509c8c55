/*
 * Base for history readers that license-checks a request, splits the items into groups through
 * BuildGroupsCore, and returns those groups at once. A background task then fills each group's
 * Result by calling ReadHistoryGroupCoreAsync for them one after another. Callers therefore get
 * group objects before any data exists and must watch Result. The owner supplies the license
 * manager and receives the timing log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.License;
using Briretec.Mos.License.Errors;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.History
{
    public abstract class MonHistoryReader<T>: IMonHistoryReaderBase 
        where T: MonReadHistoryGroupBase
    {
        private readonly IMonRuntimeObject _owner;

        protected MonHistoryReader(IMonRuntimeObject owner)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }

        /// <summary>
        /// Failure placeholder with no continue point; its Result is set in the constructor, so the
        /// write-once setter ignores any later result.
        /// </summary>
        private class MonBadReadHistoryGroup: MonReadHistoryGroupBase
        {
            public MonBadReadHistoryGroup(int[] indexToRead, Exception error) : base(null, indexToRead)
            {
                Result = new MonReadHistoryFailure(error);
            }
        }

        public IEnumerable<MonReadHistoryGroupBase> BeginHistoryRead(
            string feature,
            MonReadHistoryParameters @params,
            IEnumerable<(int, IMonHistoryItemInfoProvider, IAggregateCalculator, MonHistoryContinuePoint)> itemsToRead
        )
        {
            if (feature == null) throw new ArgumentNullException(nameof(feature));
            
            var licenseMgr = _owner.RuntimeContext.LicenseManager;
            licenseMgr.CheckAvailability(feature, "HA-Read", null);

            // An expired feature does not throw to the caller: every requested index goes into one
            // group that already holds MonDemoPeriodExpiredException, so items 0, 4 and 9 give one
            // group covering [0, 4, 9].
            if (licenseMgr.IsExpired(feature))
            {
                var error = new MonDemoPeriodExpiredException(MonFeatures.Features[feature]);
                int[] historyIndices = itemsToRead.Select(x => x.Item1).ToArray();
                
                return new MonReadHistoryGroupBase[] {new MonBadReadHistoryGroup(historyIndices, error)};
            }

            // Groups are built synchronously, so the returned list is complete before any reading
            // starts.
            var groups = BuildGroupsCore(itemsToRead);

            // The task is not awaited; BeginHistoryRead returns while the groups are still being
            // read.
            Task.Run(async () =>
            {
                Stopwatch stopwatch = null;

                if (MonLogUtils.ShowDetails)
                {
                    stopwatch = Stopwatch.StartNew();
                }

                try
                {
                    foreach (var group in groups)
                    {
                        // Groups are read one at a time in list order, and each read finishes
                        // before the next starts.
                        await ReadHistoryGroupCoreAsync(@params, group).ConfigureAwait(false);
                    }
                }
                finally
                {
                    if (stopwatch != null)
                    {
                        var logMessage = $"Historical data was received in {stopwatch.ElapsedMilliseconds}ms";
                        
                        _owner.Log(logMessage, MonLogEventType.Time);
                    }
                }
            });

            return groups;
        }

        protected abstract IReadOnlyList<T> BuildGroupsCore(
            IEnumerable<(int, IMonHistoryItemInfoProvider, IAggregateCalculator, MonHistoryContinuePoint)> itemsToRead);

        protected abstract Task ReadHistoryGroupCoreAsync(MonReadHistoryParameters @params, T group);
    }
}
