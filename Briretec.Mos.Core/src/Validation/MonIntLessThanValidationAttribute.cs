/*
 * Holds an upper bound and a strictness flag for a property and copies them, with the field name,
 * into each MonIntLessThanValidator it creates.
 */
namespace Briretec.Mos.Core.Validation
{
    public class MonIntLessThanValidationAttribute : MonPropertyValidationAttribute
    {
        public long Second { get; set; }
        /// <summary>
        /// False, the default, allows a value equal to Second.
        /// </summary>
        public bool Strict { get; set; }

        public MonIntLessThanValidationAttribute()
            : base(typeof(MonIntLessThanValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonIntLessThanValidator()
            {
                FieldName = FieldName,
                Second = Second,
                Strict = Strict
            };
        }
    }
}
