/*
 * Holds a lower bound and a strictness flag for a property and copies them, with the field name,
 * into each MonIntGreaterThanValidator it creates.
 */
namespace Briretec.Mos.Core.Validation
{
    public sealed class MonIntGreaterThanValidationAttribute :
        MonPropertyValidationAttribute
    {
        public long Second { get; set; }
        /// <summary>
        /// False, the default, allows a value equal to Second.
        /// </summary>
        public bool Strict { get; set; }

        public MonIntGreaterThanValidationAttribute()
            : base(typeof(MonIntGreaterThanValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonIntGreaterThanValidator()
            {
                FieldName = FieldName,
                Second = Second,
                Strict = Strict
            };
        }
    }
}
