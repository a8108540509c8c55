/*
 * Exports and imports time series as CSV records. Export walks a series group pre-order and writes
 * one record per series. Each record holds its group path relative to the exported group, its
 * store and address, and its data source as type, parent group path and id, plus deadband and
 * sampling settings written as text. Import finds or creates the series in GetItem, and ModifyItem
 * applies the record. It resolves the store provider and parses the address with it, runs the base
 * update, then resolves the data source as a tag or an expression. Last it parses the enum and
 * number fields back. Any store or source that cannot be found stops the import of that record
 * with an ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.CsvAction
{
    public sealed class MonTimeSeriesCsvAction : MonHistoryObjectCsvAction<
        IMonTimeSeriesGroup, MonTimeSeries, MonTimeSeriesCsvImportArgs, MonCsvTimeSeries>
    {
        protected override void ModifyItem(
                IMonContext target, MonTimeSeries series,
                MonTimeSeriesCsvImportArgs args, MonCsvTimeSeries record,
                bool isNewItem)
        {
            // An existing series drops its store address, store provider and data source first, so
            // blank columns leave it unbound instead of keeping old links.
            if (isNewItem == false)
            {
                series.ResetStoreAddress();
                MonPropertyCallerInfo.Set(series, nameof(series.StoreProvider), null);
                MonPropertyCallerInfo.Set(series, nameof(series.DataSource), null);
            }

            // Like the tag import's device override, this rewrites the record, so all series go to
            // the store named in the arguments.
            if (args.ReplaceStoreFromCsv)
            {
                record.Store = args.StoreName;
            }

            if (!String.IsNullOrWhiteSpace(record.Store))
            {
                // Store providers are looked up by one path point, the provider name, under the
                // context's store manager.
                IMonStoreProvider provider = MonPathUtils.FindSimilarObject<IMonStoreProvider>(
                    new MonWeakPath(new List<MonWeakPathPoint>
                    {
                        new MonWeakPathPoint(new MonTextId(record.Store),
                                             MonObjectType.StoreProvider)
                    }), target.Context.StoreManager);
                if (provider == null)
                {
                    var stName = record.Store;

                    throw new ArgumentException(
                        String.Format(
                            Properties.Resources.Error_MonTimeSeriesManager_ImportCsv_Unable_to_find_store_provider,
                            stName));
                }

                MonPropertyCallerInfo.Set(series, nameof(series.StoreProvider), provider);

                if (!String.IsNullOrWhiteSpace(record.Address))
                {
                    // The provider parses the address and receives the series as well, so the
                    // result can depend on it.
                    series.SetStoreAddress(provider.ParseAddress(
                        series, record.Address, MonPrototypeSettings.Deep));
                }
            }

            // Runs after the store is set and before the data source and settings are applied.
            base.ModifyItem(target, series, args, record, isNewItem);

            if (!String.IsNullOrWhiteSpace(record.DataSource))
            {
                IMonTimeSeriesDataSource dataSource = null;

                var path = new List<MonWeakPathPoint> { };

                // The TryParse result is ignored; on failure the value is the enum's zero value,
                // which unless it is Tag or Expression leaves dataSource null and leads to the
                // error below. The text must match the names that export writes with ToString.
                Enum.TryParse(record.DataSourceObjectType, out MonObjectType dataSrcObjType);
                switch (dataSrcObjType)
                {
                    case MonObjectType.Tag:
                        if (!String.IsNullOrWhiteSpace(record.DataSourceGroup))
                        {
                            // Example: group "Line1.Motors" and source "Speed" give the points
                            // Line1, Motors (tag groups) and Speed (tag).
                            path.AddRange(record.DataSourceGroup.Split
                                              (new[] { "." },
                                               StringSplitOptions.RemoveEmptyEntries)
                                          .Select(x => new MonWeakPathPoint(
                                                      new MonTextId(x), MonObjectType.TagGroup)));
                        }

                        path.Add(new MonWeakPathPoint(new MonTextId(record.DataSource), MonObjectType.Tag));

                        dataSource = MonPathUtils.FindSimilarObject<MonTag>(
                            new MonWeakPath(path), target.Context.TagManager);
                        break;
                    case MonObjectType.Expression:
                        if (!String.IsNullOrWhiteSpace(record.DataSourceGroup))
                        {
                            path.AddRange(record.DataSourceGroup.Split
                                              (new[] { "." },
                                               StringSplitOptions.RemoveEmptyEntries)
                                          .Select(x =>
                                                      new MonWeakPathPoint(
                                                          new MonTextId(x),
                                                          MonObjectType.ExpressionGroup)));
                        }

                        path.Add(new MonWeakPathPoint(new MonTextId(record.DataSource), MonObjectType.Expression));

                        dataSource = MonPathUtils.FindSimilarObject<MonExpression>(
                            new MonWeakPath(path), target.Context.ScriptManager);
                        break;
                    default:
                        break;
                }

                if (dataSource == null)
                {
                    // The message joins the group and name, so a source with no group shows as
                    // ".Speed".
                    var dataSourcePath = record.DataSourceGroup + "." + record.DataSource;
                    throw new ArgumentException(
                        String.Format(
                            Properties.Resources.Error_MonTimeSeriesManager_ImportCsv_Unable_to_find_source,
                            dataSourcePath));
                }

                MonPropertyCallerInfo.Set(series, nameof(series.DataSource), dataSource);
            }

            // Enum.Parse throws on unknown or null text, so every record needs valid deadband and
            // sampling mode names.
            MonPropertyCallerInfo.Set(series, nameof(series.DeadbandMode),
                (MonDeadbandMode)Enum.Parse(typeof(MonDeadbandMode), record.DeadBandMode));
            // Parsed with the invariant culture, matching the way export writes the deadband.
            MonPropertyCallerInfo.Set(series, nameof(series.Deadband), Double.Parse(record.DeadBand, System.Globalization.CultureInfo.InvariantCulture));
            MonPropertyCallerInfo.Set(series, nameof(series.SamplingMode),
                (MonTimeSeriesSamplingMode)Enum.Parse(
                    typeof(MonTimeSeriesSamplingMode), record.SamplingMode));
            MonPropertyCallerInfo.Set(series, nameof(series.SamplingDeltaFactor), record.SamplingDeltaFactor);
            MonPropertyCallerInfo.Set(series, nameof(series.RepeatLastSample), record.RepeatLastSample);
            MonPropertyCallerInfo.Set(series, nameof(series.RepeatLastSampleFactor), record.RepeatLastSampleFactor);

            MonPropertyCallerInfo.Set(series, nameof(series.Comment), !String.IsNullOrWhiteSpace(record.Comment) ? record.Comment : null);
        }

        public override MonCsvTimeSeries[] ExportCore(IMonTimeSeriesGroup target)
        {
            var records = new List<MonCsvTimeSeries> { };

            // Pre-order from the given group; records list each group's series before those of its
            // subgroups.
            MonTreeUtils.DepthFirstAction(
                MonTreeTraversalOrder.PreOrder, target,
                (IMonTimeSeriesGroup x) => x.Groups.ToArray(),
                (IMonTimeSeriesGroup x) =>
                {
                    foreach (var ts in x.TimeSeries)
                    {
                        var record = new MonCsvTimeSeries { };
                        // The root is passed rather than the visited group, so every path is
                        // relative to it.
                        ModifyCsvRecord(record, target, ts);
                        records.Add(record);
                    }
                });

            return records.ToArray();
        }

        protected override void ModifyCsvRecord(
                MonCsvTimeSeries record, IMonTimeSeriesGroup target, MonTimeSeries timeSeries)
        {
            base.ModifyCsvRecord(record, target, timeSeries);

            var tagGroupPath = String.Empty;
            // Only a tag group or expression group parent gives a path, and it is the full path,
            // not one relative to the exported group; any other parent leaves it empty.
            if (timeSeries.DataSource != null)
            {
                switch (timeSeries.DataSource.GetParent())
                {
                    case MonTagGroup tagGroup:
                        tagGroupPath = MonPathUtils.GetTagGroupObviousPath(tagGroup, ".");
                        break;
                    case MonExpressionGroup scriptGroup:
                        tagGroupPath = MonPathUtils.GetExpressionGroupObviousPath(scriptGroup, ".");
                        break;
                    default:
                        break;
                }
            }

            var groupPath = String.Empty;
            // Series placed directly in the exported group get an empty group path, which import
            // maps back to the target group.
            if (timeSeries.Parent is MonTimeSeriesGroup group && target != timeSeries.Parent)
            {
                groupPath = MonPathUtils.GetTimeSeriesGroupRelativePath(target, group, ".");
            }

            record.SeriesGroup = groupPath;
            record.Series = timeSeries.ID.Text;
            // Written as the enum name, the same text ModifyItem parses with TryParse to choose
            // between a tag and an expression lookup.
            record.DataSourceObjectType = timeSeries.DataSource == null ?
                                              String.Empty :
                                              MonMosUtils.GetMonObjectType(
                                                  timeSeries.DataSource.GetType()).ToString();
            record.DataSourceGroup = tagGroupPath;
            record.DataSource = timeSeries.DataSource == null ?
                                    String.Empty : timeSeries.DataSource.GetId().ToString();
            record.Store = timeSeries.StoreProvider == null ?
                               String.Empty : timeSeries.StoreProvider.ID.Text;
            record.Address = timeSeries.StoreAddress == null ?
                                 String.Empty : timeSeries.StoreAddress.DisplayText;
            // Invariant culture keeps the decimal point the same for export and import on any
            // machine.
            record.DeadBand = timeSeries.Deadband.ToString(
                System.Globalization.CultureInfo.InvariantCulture);
            record.DeadBandMode = timeSeries.DeadbandMode.ToString();
            record.SamplingMode = timeSeries.SamplingMode.ToString();
            record.SamplingDeltaFactor = timeSeries.SamplingDeltaFactor;
            record.RepeatLastSample = timeSeries.RepeatLastSample;
            record.RepeatLastSampleFactor = timeSeries.RepeatLastSampleFactor;

            record.Comment = timeSeries.Comment;
        }

        protected override MonCsvActionItem<MonTimeSeries> GetItem(
                IMonTimeSeriesGroup target,
                MonTimeSeriesCsvImportArgs csvArgs,
                MonCsvTimeSeries record)
        {
            IMonTimeSeriesGroup group = target;
            // A blank group path keeps the series in the target; otherwise the dotted path is
            // created as needed.
            if (!String.IsNullOrWhiteSpace(record.SeriesGroup))
            {
                group = target.GetOrCreateGroup(record.SeriesGroup, ".");
            }

            var tagId = new MonTextId(record.Series);
            // Returns the existing series with this id or creates one, flagging which case applies
            // for ModifyItem.
            return group.CreateItemIfNotExist(tagId, id => group.CreateSeries(tagId));
        }
    }

    /// <summary>
    /// Import options: when ReplaceStoreFromCsv is set, StoreName replaces the store column of
    /// every record.
    /// </summary>
    public sealed class MonTimeSeriesCsvImportArgs : IMonCsvArgs
    {
        public bool ReplaceStoreFromCsv { get; set; }
        public string StoreName { get; set; }
    }
}
