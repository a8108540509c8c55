using System.ComponentModel;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Arguments of the event raised before a property value changes; they carry the value it
    /// changes from and the value it changes to.
    /// </summary>
    public class MonPropertyChangingEventArgs : PropertyChangingEventArgs
    {
        public MonPropertyChangingEventArgs(string propertyName, object newValue, object oldValue)
            : base(propertyName)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        public object NewValue { get; }

        public object OldValue { get; }
    }
}
