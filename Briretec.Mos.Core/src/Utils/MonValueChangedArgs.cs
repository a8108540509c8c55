using System;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Данные события, которое возбуждается, когда значение объекта изменяется.
    /// </summary>
    public class MonValueChangedArgs<T> : EventArgs
    {
        /// <summary>
        /// Carries both values so handlers can compare them; the values are fixed after
        /// construction.
        /// </summary>
        public MonValueChangedArgs(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public T NewValue { get; private set; }

        public T OldValue { get; private set; }
    }

    /// <summary>
    /// Данные события, которое возбуждается непосредственно перед изменением значения свойства.
    /// </summary>
    public class MonValueChanging<T>
    {
        /// <summary>
        /// Raised before the change, so OldValue is still the current value of the property.
        /// </summary>
        public MonValueChanging(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        /// <summary>
        /// Свойство в текущем состоянии (старое свойство).
        /// </summary>
        public T OldValue { get; }

        /// <summary>
        /// Новое значение текущего свойства.
        /// </summary>
        public T NewValue { get; }
    }
}
