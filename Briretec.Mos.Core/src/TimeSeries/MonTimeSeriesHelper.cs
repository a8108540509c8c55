/*
 * Turns the expressions or tags of a source group, found by path, into the data sources of time
 * series in a target group. It can also repeat this for subgroups. Both public entry points
 * resolve the source group and hand it to one recursive routine. That routine walks the source and
 * destination trees in step and creates missing series and groups as copies. A caller-supplied
 * list of concurrency checks is used up in depth-first order, one entry per visited source group,
 * through a shared ref index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.TimeSeries
{
    public class MonTimeSeriesHelper
    {
        /// <summary>
        /// level is the copy depth given to MonInstanceOptions.AsCopy: 0 for the target and one
        /// more for each subgroup step.
        /// </summary>
        static void ImportFromPrivate<TGroup, TItem>(TGroup source,
                                                     IMonTimeSeriesGroup dest,
                                                     MonTimeSeriesImportSettings settings,
                                                     IList<MonConcurrencyCheck> concurrencyCheck,
                                                     ref int index,
                                                     int level)
            where TGroup : IMonUniqueObject<MonTextId>
            where TItem : IMonUniqueObject<MonTextId>, IMonTimeSeriesDataSource
        {
            var sourceItemCollection = ((IMonHierarchicalNodeInternal<MonTextId, TItem>)source).Collection;
            var destItemCollection   = ((IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>)dest).Collection;

            // A list shorter than the number of visited groups is treated as concurrent change;
            // for example, four groups visited with three entries throws at the fourth.
            if(index >= concurrencyCheck.Count)
                throw new MonConcurrentAccessException();

            var cc = concurrencyCheck[index];
            ++index;

            // The Skip sentinel is compared by reference. It leaves this group's items untouched,
            // but its subgroups are still visited and the index still advances.
            if(!ReferenceEquals(cc, MonConcurrencyCheck.Skip))
            {
                // A missing source collection with a non-skip entry counts as concurrent change.
                if(sourceItemCollection == null)
                    throw new MonConcurrentAccessException();

                sourceItemCollection.ThrowOrCheckConcurrency(cc.Index, cc.Uid);

                // The span is bounded by the checked cc.Index, not by the collection's current
                // size.
                foreach(var srcItem in sourceItemCollection.GetSpan(0, cc.Index + 1))
                {
                    // Existing series with the same id are reused, so repeated imports do not
                    // duplicate; they get their data source replaced only when overriding.
                    var destTimeSeries = destItemCollection?.GetItemById(srcItem.ID);

                    // A new series is created as a copy at the current level and always gets its
                    // data source. An existing one keeps its old source unless OverrideExistSeries
                    // is set.
                    if(destTimeSeries == null)
                    {
                        destTimeSeries = ((IMonTimeSeriesGroupInternal)dest).CreateSeriesInternal(
                            srcItem.ID,
                            MonInstanceOptions.AsCopy(level));
                    }
                    else if(!settings.OverrideExistSeries)
                        continue;

                    MonPropertyCallerInfo.Set(destTimeSeries, nameof(destTimeSeries.DataSource), srcItem);
                }
            }

            // With UseForSubgroups off, exactly one check entry is used per call.
            if(settings.UseForSubgroups)
            {
                var sourceGroupCollection =
                    ((IMonHierarchicalNodeInternal<MonTextId, TGroup>)source).Collection;

                var destGroupCollection =
                    ((IMonHierarchicalNodeInternal<MonTextId, IMonTimeSeriesGroup>)dest).Collection;

                // A source group with no subgroup collection ends the recursion here and uses no
                // more entries.
                if(sourceGroupCollection != null)
                {
                    var nextLevel = level + 1;

                    foreach(var srcGrp in sourceGroupCollection)
                    {
                        var destGrp = destGroupCollection?.GetItemById(srcGrp.ID);

                        // Missing destination groups are created one level deeper. Existing ones
                        // are reused whatever OverrideExistSeries says.
                        if(destGrp == null)
                        {
                            destGrp = ((IMonTimeSeriesGroupInternal)dest).CreateGroupInternal(
                                                 srcGrp.ID,
                                                 MonInstanceOptions.AsCopy(nextLevel));
                        }

                        // Because index is passed by ref, each sibling continues where the
                        // previous subtree stopped. For a root with subgroups A (holding A1) and
                        // B, the entries used are root 0, A 1, A1 2 and B 3.
                        ImportFromPrivate<TGroup, TItem>(
                            srcGrp,
                            destGrp,
                            settings,
                            concurrencyCheck,
                            ref index,
                            nextLevel);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves DataSourceGroupPath in the target's context. A null result throws
        /// InvalidOperationException, and a found object that is not an expression group fails the
        /// cast. Entries left over after the walk are not checked.
        /// </summary>
        public static void ImportFromExpressions(IMonTimeSeriesGroup target,
                                                 MonTimeSeriesImportSettings settings,
                                                 IList<MonConcurrencyCheck> concurrencyCheck)
        {
            var sourceGroup = (IMonExpressionGroup)MonPathUtils.FindIdenticalObject(settings.DataSourceGroupPath, target.Context);

            if(sourceGroup == null)
                throw new InvalidOperationException("Failed to find source group by path");

            var index = 0;
            ImportFromPrivate<IMonExpressionGroup, MonExpression>(
                                sourceGroup,
                                target,
                                settings,
                                concurrencyCheck,
                                ref index,
                                0);
        }

        /// <summary>
        /// Mirrors ImportFromExpressions, with a tag group as the source and tags as the data
        /// sources.
        /// </summary>
        public static void ImportFromTags(IMonTimeSeriesGroup target,
                                          MonTimeSeriesImportSettings settings,
                                          IList<MonConcurrencyCheck> concurrencyCheck)
        {
            var sourceGroup = (IMonTagGroup)MonPathUtils.FindIdenticalObject(settings.DataSourceGroupPath, target.Context);

            if(sourceGroup == null)
                throw new InvalidOperationException("Failed to find source group by path");

            var index = 0;
            ImportFromPrivate<IMonTagGroup, MonTag>(
                                sourceGroup,
                                target,
                                settings,
                                concurrencyCheck,
                                ref index,
                                0);
        }
    }
}
