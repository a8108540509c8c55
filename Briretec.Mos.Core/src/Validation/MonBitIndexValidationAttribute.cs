/*
 * Property attribute for bit-index properties on data addresses. It produces a
 * MonBitIndexValidator that carries the field name and the largest allowed index.
 */
namespace Briretec.Mos.Core.Validation
{
    public class MonBitIndexValidationAttribute : MonPropertyValidationAttribute
    {
        #region Окружение
        /***********************************************/

        public MonBitIndexValidationAttribute()
            : base(typeof(MonBitIndexValidator))
        { }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // MaxBitIndex defaults to 0, so unless it is set, only index 0 passes.
            return new MonBitIndexValidator
            {
                FieldName = FieldName,
                MaxBitIndex = MaxBitIndex
            };
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public uint MaxBitIndex { get; set; }

        /***********************************************/
        #endregion
    }
}
