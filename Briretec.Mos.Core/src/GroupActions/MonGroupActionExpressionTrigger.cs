/*
 * Abstract base for group-action expression triggers that holds an index and a text identifier and
 * reports changes to that identifier. Setting ID raises PropertyChanging with the old and new
 * values before the field changes, then PropertyChanged after it, so subscribers see both states.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Scripts;

namespace Briretec.Mos.Core.GroupActions
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "GroupActionExpressionTriggerProperties")]
    public abstract class MonGroupActionExpressionTrigger : IMonGroupActionExpressionTrigger
    {
        /// <summary>
        /// Initialized per instance, so triggers never share one index object unless a caller
        /// assigns the same one.
        /// </summary>
        public IMonIndexInfo Index { get; set; } = new MonHybridIndexInfo(1);

        private MonTextId _id;
        [DisplayName("Name")]
        public MonTextId ID
        {
            get => _id;
            set
            {
                // Equal values avoid an unnecessary PropertyChanged event.
                if (Equals(value, _id)) return;

                // Raised before the assignment so handlers can still read the old value from ID.
                OnPropertyChanging(nameof(ID), _id, value);
                _id = value;

                // Inform INotifyPropertyChanged subscribers
                RaisePropertyChanged();
            }
        }

        #region IMonNotifyPropertyChanged
        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Raises the PropertyChanged event when subscribers are registered.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        public virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The event arguments are built only when a handler is attached; when called from the
            // ID setter, the caller-name attribute supplies "ID".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IMonNotifyPropertyChanging
        public event EventHandler<MonPropertyChangingEventArgs> PropertyChanging;
        protected virtual void OnPropertyChanging(string propertyName, MonTextId oldID, MonTextId newID)
        {
            PropertyChanging?.Invoke(this, new MonPropertyChangingEventArgs(propertyName, newID, oldID));
        }

        #endregion
    }
}
