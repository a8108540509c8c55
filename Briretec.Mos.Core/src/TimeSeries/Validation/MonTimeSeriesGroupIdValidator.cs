/*
 * Checks a proposed ID for a time series group against its parent group's collection of time
 * series. MonTimeSeriesManager throws when an entry with that ID already exists. A group whose
 * parent is not a group is not checked.
 */
namespace Briretec.Mos.Core.TimeSeries.Validation
{
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.Validation;

	public class MonTimeSeriesGroupIdValidator : MonPropertyValidator<IMonTimeSeriesGroup, MonTextId>
	{
		protected override void ValidateTypedValueCore(IMonTimeSeriesGroup owner, MonTextId newValue)
		{
			var parent = owner.GetParent() as IMonTimeSeriesGroup;
			if (parent != null)
			{
				IMonObjectCollection<MonTextId, MonTimeSeries> collection = ((IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>)parent).Collection;
				MonTimeSeriesManager.ThrowIfTimeSeriesWithSameIdExists(newValue, collection);
			}
		}
	}
}
