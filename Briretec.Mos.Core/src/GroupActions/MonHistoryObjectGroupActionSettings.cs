/*
 * Settings for history object group actions, adding a history access rights change on top of the
 * converter settings; the flag decides whether MonHistoryObjectGroupAction writes the
 * HistoryAccessRights value.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.GroupActions
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "HistoryObjectGroupActionSettingsProperties", null)]
    public abstract class MonHistoryObjectGroupActionSettings : MonConverterGroupActionSettings, IMonHistoryObjectGroupActionSettings
    {
        private bool _modifyHistoryAccessRights;

        [Category("General")]
        [DisplayName("Modify \"History Access\"")]
        public bool ModifyHistoryAccessRights
        {
            get => _modifyHistoryAccessRights;
            set
            {
                _modifyHistoryAccessRights = value;
                RaisePropertyChanged(nameof(ModifyHistoryAccessRights));
            }
        }

        /// <summary>
        /// Written only when ModifyHistoryAccessRights is set; otherwise its value is ignored.
        /// </summary>
        private MonHistoryAccessRights _historyAccessRights;

        [Category("General")]
        public MonHistoryAccessRights HistoryAccessRights
        {
            get => _historyAccessRights;
            set
            {
                _historyAccessRights = value;
                RaisePropertyChanged(nameof(HistoryAccessRights));
            }
        }

        /// <summary>
        /// Any enabled history change makes the action performable; otherwise the checks of the
        /// base classes decide.
        /// </summary>
        public override bool CanPerform()
        {
            if (ModifyHistoryAccessRights)
            {
                return true;
            }

            return base.CanPerform();
        }
    }
}
