/*
 * Holds the tag-specific choices for a group action over many tags: device, update rate, access
 * rights and change trigger. Each value comes with a Modify flag, and the flag, not the value,
 * decides whether the change counts. Every setter stores its value and raises a property change
 * notification, even when the value is the same, so bound editors stay in step. CanPerform answers
 * yes when any tag flag is set and otherwise leaves the decision to the base settings.
 */
using System.ComponentModel;

using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.GroupActions {
    [MonObjectMetadata(
        typeof(MonObjectMetadata),
        "TagGroupActionSettingsProperties",
        "TagGroupActionSettingsPropertiesOrder")]
    public class MonTagGroupActionSettings : MonHistoryObjectGroupActionSettings {
        /// <summary>
        /// Starts at the tag default, so enabling ModifyUpdateRate without editing the value
        /// applies that default.
        /// </summary>
        private uint _updateRate = MonTag.DEFAULT_UPDATE_RATE;
        private bool _modifyDevice;
        private bool _modifyUpdateRate;
        private bool _modifyAccessRights;
        private bool _modifyChangeTrigger;
        /// <summary>
        /// Read | Write is the starting value, so turning on ModifyAccessRights alone grants both
        /// rights.
        /// </summary>
        private MonTagAccessRights _accessRights = MonTagAccessRights.Read | MonTagAccessRights.Write;
        private MonChangeTrigger _changeTrigger;
        /// <summary>
        /// Null until a path is chosen; nothing in this class checks it against ModifyDevice.
        /// </summary>
        private MonStrongPath _devicePath;

        [Category("General")]
        [DisplayName("Modify \"Device\"")]
        public bool ModifyDevice {
            get => _modifyDevice;
            set {
                _modifyDevice = value;
                RaisePropertyChanged(nameof(ModifyDevice));
            }
        }

        [Category("General")]
        public MonStrongPath DevicePath {
            get => _devicePath;
            set {
                _devicePath = value;
                RaisePropertyChanged(nameof(DevicePath));
            }
        }

        [Category("General")]
        [DisplayName("Modify \"Update Rate\"")]
        public bool ModifyUpdateRate {
            get => _modifyUpdateRate;
            set {
                _modifyUpdateRate = value;
                RaisePropertyChanged(nameof(ModifyUpdateRate));
            }
        }

        [Category("General")]
        public uint UpdateRate {
            get => _updateRate;
            set {
                _updateRate = value;
                RaisePropertyChanged(nameof(UpdateRate));
            }
        }

        [Category("General")]
        [DisplayName("Modify \"Access\"")]
        public bool ModifyAccessRights {
            get => _modifyAccessRights;
            set {
                _modifyAccessRights = value;
                RaisePropertyChanged(nameof(ModifyAccessRights));
            }
        }

        [Category("General")]
        public MonTagAccessRights AccessRights {
            get => _accessRights;
            set {
                _accessRights = value;
                RaisePropertyChanged(nameof(AccessRights));
            }
        }

        [Category("Advanced")]
        [DisplayName("Modify \"Change Trigger\"")]
        public bool ModifyChangeTrigger {
            get => _modifyChangeTrigger;
            set {
                _modifyChangeTrigger = value;
                RaisePropertyChanged(nameof(ModifyChangeTrigger));
            }
        }

        [Category("Advanced")]
        public MonChangeTrigger ChangeTrigger {
            get => _changeTrigger;
            set {
                _changeTrigger = value;
                RaisePropertyChanged(nameof(ChangeTrigger));
            }
        }

        /// <inheritdoc />
        [Category("Advanced")]
        public override bool ModifyDataType {
            // The override passes straight to the base and only places the property under the
            // Advanced category; the same holds for DataType, ModifyIsStrict and IsStrict below.
            get => base.ModifyDataType;
            set => base.ModifyDataType = value;
        }

        /// <inheritdoc />
        [Category("Advanced")]
        public override Core.DataTypes.MonDataType DataType {
            get => base.DataType;
            set => base.DataType = value;
        }

        /// <inheritdoc />
        [Category("Advanced")]
        public override bool ModifyIsStrict {
            get => base.ModifyIsStrict;
            set => base.ModifyIsStrict = value;
        }

        /// <inheritdoc />
        [Category("Advanced")]
        public override bool IsStrict {
            get => base.IsStrict;
            set => base.IsStrict = value;
        }

        /// <inheritdoc />
        public override bool CanPerform() {
            // Example: with only ModifyUpdateRate set, this returns true without consulting the
            // base; with all four flags false, the base result decides. Values such as DevicePath
            // or AccessRights set without their flag do not count.
            if (ModifyAccessRights || ModifyChangeTrigger || ModifyDevice || ModifyUpdateRate)
                return true;

            return base.CanPerform();
        }
    }
}
