/*
 * Attribute that ties a property to MonTimeSeriesGroupIdValidator. Each validator it creates
 * carries the attribute's FieldName.
 */
namespace Briretec.Mos.Core.TimeSeries.Validation
{
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.Validation;

	public class MonTimeSeriesGroupIdValidationAttribute : MonPropertyValidationAttribute
	{
		public MonTimeSeriesGroupIdValidationAttribute()
			: base(typeof(MonTimeSeriesGroupIdValidator))
		{
		}

		public override MonPropertyValidatorBase CreateValidatorInstance()
		{
			return new MonTimeSeriesGroupIdValidator() {FieldName = FieldName};
		}
	}
}
