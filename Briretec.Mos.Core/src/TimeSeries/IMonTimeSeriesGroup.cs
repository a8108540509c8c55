/*
 * A tree node that holds child time series groups and time series. It offers create, delete,
 * clear, copy and move calls in single, list and index-range forms. Besides CSV import, it can
 * fill itself from an expression group or a tag group using shared import settings. It also runs
 * bulk actions from a settings object.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Tags;

namespace Briretec.Mos.Core.TimeSeries
{
    public interface IMonTimeSeriesGroup :
        IMonHierarchicalNode<IMonTimeSeriesGroup>, IMonHierarchicalNode<MonTimeSeries>,
        IMonTextIdObject, IMonSummaryTrackingObject, IMonNotifyPropertyChanging, IMonIndexInfoProvider,
        IMonPathPublisher, IMonPathObserver
    {
        MonTimeSeriesGroup CreateGroup(MonTextId groupId);

        void DeleteGroup(IMonTimeSeriesGroup group);

        void DeleteGroups(IList<IMonTimeSeriesGroup> groups);

        void ClearGroups();

        MonTimeSeriesGroup CopyGroup(MonTextId newId, MonStrongPath prot);

        MonTimeSeriesGroup[] CopyGroups([NotNull] IList<MonTextId> groupIds, [NotNull] IList<MonStrongPath> prots);

        void MoveGroup([NotNull] MonTimeSeriesGroup group);

        void MoveGroups([NotNull] MonTimeSeriesGroup[] groups);

        /// <summary>
        /// Unlike IMonTagGroup.Groups, which returns concrete group objects, this returns the
        /// interface type.
        /// </summary>
        IMonTimeSeriesGroup[] Groups { get; }

        MonTimeSeries CreateSeries(MonTextId id);

        void DeleteSeries([NotNull] MonTimeSeries series);

        void DeleteSeries([NotNull] IList<MonTimeSeries> series);

        /// <summary>
        /// Positional overload: removes count series starting at index, not named ones.
        /// </summary>
        void DeleteSeries(int index, int count);

        void ClearSeries();

        MonTimeSeries CopySeries(MonTextId newId, MonStrongPath path);

        MonTimeSeries[] CopySeries(IList<MonTextId> ids, IList<MonStrongPath> paths);

        /// <summary>
        /// Copies count series from index in source and uses ids for the new series.
        /// </summary>
        MonTimeSeries[] CopySeries([Annotations.NotNull] IList<MonTextId> ids, [Annotations.NotNull] IMonTimeSeriesGroup source, int index, int count);

        void MoveSeries([NotNull] MonTimeSeries series);

        void MoveSeries([NotNull] IList<MonTimeSeries> series);

        void MoveSeries([Annotations.NotNull] IMonTimeSeriesGroup source, int index, int count);

        /// <summary>
        /// Both tree imports take the same settings type, and the source group must not be null.
        /// </summary>
        void ImportFromExpressions(MonTimeSeriesImportSettings settings, [Annotations.NotNull] IMonExpressionGroup expressionGroup);

        void ImportFromTags(MonTimeSeriesImportSettings settings, [Annotations.NotNull] IMonTagGroup tagGroup);

        void ImportCsv(string text, MonTimeSeriesCsvImportArgs args);

        void PerformAction(MonTimeSeriesGroupActionSettings settings);

        MonTimeSeries[] TimeSeries { get; }
    }
}
