/*
 * Checks a proposed time series ID against the group collection of the series' parent.
 * MonTimeSeries throws when a group with that ID exists. A series without a parent passes
 * unchecked.
 */
namespace Briretec.Mos.Core.TimeSeries.Validation
{
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.Validation;

	public class MonTimeSeriesIdValidator : MonPropertyValidator<MonTimeSeries, MonTextId>
	{
		protected override void ValidateTypedValueCore(MonTimeSeries owner, MonTextId newValue)
		{
			if (owner.Parent != null)
			{
				IMonObjectCollection<MonTextId, IMonTimeSeriesGroup> collection = ((IMonHierarchicalNodeInternal<MonTextId, IMonTimeSeriesGroup>)owner.Parent).Collection;
				MonTimeSeries.ThrowIfTimeSeriesGroupWithSameIdExists(newValue, collection);
			}
		}
	}
}
