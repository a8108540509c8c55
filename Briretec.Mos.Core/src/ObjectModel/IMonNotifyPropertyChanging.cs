using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Notifies that a property value is changing
    /// </summary>
    public interface IMonNotifyPropertyChanging
    {
        /// <summary>
        /// Occurs when a property value is changing
        /// </summary>
        event EventHandler<MonPropertyChangingEventArgs> PropertyChanging;
    }
}
