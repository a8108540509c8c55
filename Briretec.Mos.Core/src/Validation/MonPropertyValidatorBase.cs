using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Base for property validators. ValidateValue throws ArgumentException on a bad value;
    /// CorrectValue returns the value to store instead.
    /// </summary>
    public abstract class MonPropertyValidatorBase
    {
        #region Окружение
        /***********************************************/

        public const string DEFAULT_FIELD_NAME = "Value";

        private string _fieldName = DEFAULT_FIELD_NAME;

        /// <summary>
        /// Never assigned here, so CanCorrect reports false unless a subclass overrides it.
        /// </summary>
        bool _canCorrect;

        protected abstract void ValidateValueCore(object owner, object newValue);
        protected abstract object CorrectValueCore(object owner, object newValue);

        /// <summary>
        /// Вызывается при попытке присваивания нового значения свойству типа владельца
        /// </summary>
        /// <param name="owner">Владелец свойства</param>
        /// <param name="newValue">Предлагаемое значение</param>
        /// <exception cref="ArgumentException">Если newValue не соответствует необходимым критериям</exception>
        public void ValidateValue([NotNull] object owner, object newValue)
        {
            // The owner is checked here and again in the typed subclass, so the core methods never
            // get a null owner.
            if (null == owner)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            ValidateValueCore(owner, newValue);
        }

        /// <summary>
        /// Вызывается при попытке присваивания нового значения свойству типа владельца
        /// </summary>
        /// <param name="owner">Владелец свойства</param>    
        /// <param name="newValue">Предлагаемое значение</param>
        /// <returns>Объект, который будет фактически использован</returns>
        /// <exception cref="ArgumentException">Если newValue не соответствует необходимым критериям 
        ///                                     и не существует способа преобразовать его, чтобы он стал корректным</exception>
        public object CorrectValue([NotNull] object owner, object newValue)
        {
            if (null == owner)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            // Callers should check CanCorrect first; the default typed correction throws
            // NotSupportedException.
            return CorrectValueCore(owner, newValue);
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        public virtual bool CanCorrect => _canCorrect;

        /***********************************************/
        #endregion
    }
}
