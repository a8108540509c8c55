/*
 * Base for group-action settings, holding an Apply to Subgroups flag and a change event that
 * derived settings raise through RaisePropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.GroupActions
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "GroupActionSettingsBaseProperties")]
    public abstract class MonGroupActionSettingsBase : INotifyPropertyChanged, IMonGroupActionSettingsBase
    {
        [Category("*")]
        [DisplayName("Apply to Subgroups")]
        public bool ApplyToSubgroups { get; set; }

        /// <summary>
        /// Returns false unless a derived class overrides it.
        /// </summary>
        public virtual bool CanPerform()
        {
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no argument, CallerMemberName supplies the calling member's name, and the null
            // check skips raising when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
