/*
 * Rejects a change to SeriesPerRequest or SamplesPerRequest when the new value multiplied by the
 * provider's current value of the other count exceeds a configured cap. The cap comes from the
 * attribute below. CreateValidatorInstance copies the field name and the cap into a new validator,
 * which then checks each proposed value against the owning provider. The error message names both
 * properties, the provider's display name and the cap.
 */
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Properties;
using Briretec.Mos.Stores.StandardSql;
using System;

namespace Briretec.Mos.Stores.Common.Validation
{
    public sealed class MonStandardSqlMaxSamplesValidator : MonPropertyValidator<IMonCommonStandardSqlStoreProvider, int>
    {
        private int _maxSamples;
        protected override void ValidateTypedValueCore(IMonCommonStandardSqlStoreProvider owner, int newValue)
        {
            var providerName = MonMosUtils.GetDisplayName(owner.GetType(), true);

            int samplesPerRequest;
            int seriesPerRequest;

            // FieldName decides which count is the proposed one, and the other is read from the
            // owner, so the product is the one that would hold after the change. Any other field
            // throws, so the attribute only fits these two properties.
            switch (FieldName)
            {
                case nameof(IMonCommonStandardSqlStoreProvider.SeriesPerRequest):
                    seriesPerRequest = newValue;
                    samplesPerRequest = owner.SamplesPerRequest;
                    break;
                case nameof(IMonCommonStandardSqlStoreProvider.SamplesPerRequest):
                    seriesPerRequest = owner.SeriesPerRequest;
                    samplesPerRequest = newValue;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(FieldName));
            }
            // The product may equal the cap. For example, with SeriesPerRequest set to 10 against
            // a current SamplesPerRequest of 500 and a cap of 4000, the product is 5000, which is
            // over the cap and throws.
            if ((seriesPerRequest * samplesPerRequest) > MaxSamples)
            {
                throw new ArgumentException(
                    String.Format(Resources.Error_MonPgsqlMaxSamplesPerRequestValidator_ValidateTypedValueCore_The_maximum_number_of_samples,
                        $"{nameof(IMonCommonStandardSqlStoreProvider.SeriesPerRequest)} x {nameof(IMonCommonStandardSqlStoreProvider.SamplesPerRequest)}", providerName, MaxSamples));
            }
        }


        public int MaxSamples
        {
            get { return _maxSamples; }
            set
            {
                // Zero and negative caps are refused.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(MaxSamples));
                _maxSamples = value;
            }
        }
    }

    public sealed class MonStandardSqlMaxSamplesValidationAttribute : MonPropertyValidationAttribute
    {
        public MonStandardSqlMaxSamplesValidationAttribute(int maxSamples) : base(typeof(MonStandardSqlMaxSamplesValidator))
        {
            MaxSamples = maxSamples;
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            var res = new MonStandardSqlMaxSamplesValidator();
            res.FieldName = FieldName;
            // Going through the validator's setter means a non-positive cap on the attribute
            // throws here, when the validator is created.
            res.MaxSamples = MaxSamples;
            return res;
        }

        public int MaxSamples { get; set; }
    }

}
