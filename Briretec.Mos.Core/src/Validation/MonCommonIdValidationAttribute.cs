/*
 * Property attribute for id properties. It creates a MonCommonIdValidator that carries only the
 * field name.
 */
namespace Briretec.Mos.Core.Validation
{
    public sealed class MonCommonIdValidationAttribute : MonPropertyValidationAttribute
    {
        #region Окружение
        /***********************************************/

        public MonCommonIdValidationAttribute()
            : base(typeof(MonCommonIdValidator))
        { }
        
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonCommonIdValidator
            {
                FieldName = FieldName
            };
        }

        /***********************************************/
        #endregion
    }
}
