/*
 * An internal group contract that adds hierarchy-node internals keyed by text id for child groups
 * and for series, plus create calls that take instance options.
 */
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.TimeSeries
{
    internal interface IMonTimeSeriesGroupInternal :
        IMonTimeSeriesGroup, IMonHierarchicalNodeInternal<MonTextId, IMonTimeSeriesGroup>,
        IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>
    {
        MonTimeSeriesGroup CreateGroupInternal(MonTextId groupId, MonInstanceOptions options);

        MonTimeSeries CreateSeriesInternal(MonTextId id, MonInstanceOptions options);
    }
}
