/*
 * Rejects a time series group id that is already present in a group collection, throwing a
 * duplicate-id error that carries the id and its text.
 */
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.TimeSeries
{
    partial class MonTimeSeries
    {
        internal static void ThrowIfTimeSeriesGroupWithSameIdExists(MonTextId id, [CanBeNull] IMonObjectCollection<MonTextId, IMonTimeSeriesGroup> groups)
        {
            if (id == null)
            {
                throw new System.ArgumentNullException(nameof(id));
            }

            // A null collection has nothing to clash with, so the check passes; a null id always
            // throws.
            if (groups == null)
            {
                return;
            }

            if (groups.ContainsId(id))
            {
                throw new DuplicateIdException(string.Format(Resources.Error_MonTimeSeries_ThrowIfTimeSeriesGroupWithSameIdExists_Time_series_group_with_same_id___0___already_exists, id.Text), id);
            }
        }
    }
}
