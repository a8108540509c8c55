/*
 * Attribute that ties a property to MonTimeSeriesIdValidator. Each validator it creates carries
 * the attribute's FieldName.
 */
namespace Briretec.Mos.Core.TimeSeries.Validation
{
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.Validation;

	public sealed class MonTimeSeriesIdValidationAttribute : MonPropertyValidationAttribute
	{
		public MonTimeSeriesIdValidationAttribute()
			: base(typeof(MonTimeSeriesIdValidator))
		{
		}

		public override MonPropertyValidatorBase CreateValidatorInstance()
		{
			return new MonTimeSeriesIdValidator() {FieldName = FieldName};
		}
	}
}
