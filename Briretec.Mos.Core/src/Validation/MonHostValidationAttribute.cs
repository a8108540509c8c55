namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates a host: the text must be a DNS host name or an IPv4 or IPv6 address.
    /// </summary>
    public sealed class MonHostValidationAttribute : MonPropertyValidationAttribute
    {
        public MonHostValidationAttribute()
            : base(typeof(MonHostValidator))
        {
        }

        /// <summary>
        /// Each call returns a new validator with the current FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonHostValidator
            {
                FieldName = FieldName
            };
        }
    }
}
