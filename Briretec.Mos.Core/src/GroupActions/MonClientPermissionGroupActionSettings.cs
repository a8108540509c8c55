/*
 * Settings for a group action that can change client permissions, on top of the data type and
 * strictness options inherited from the base. Each property setter stores its value and raises a
 * change notification carrying the property's name. CanPerform returns true when ModifyPermissions
 * is set, and otherwise defers to the inherited checks.
 */
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Security;
using System.ComponentModel;

namespace Briretec.Mos.Core.GroupActions
{
	[MonObjectMetadata(typeof(MonObjectMetadata), "ClientPermissionGroupActionSettingsProperties")]
	public abstract class MonClientPermissionGroupActionSettings : MonTypedValueObjectGroupActionSettings, IMonClientPermissionGroupActionSettings
	{
		private bool _modifyPermissions;
		private bool _resetPermissions;
		private MonLocalClientAccessInfoPrototype[] _clientPermissions;

		[Category("Permissions")]
		[DisplayName("Modify \"Permissions\"")]
		public bool ModifyPermissions { get => _modifyPermissions; set { _modifyPermissions = value; RaisePropertyChanged(nameof(ModifyPermissions)); } }

		[Category("Permissions")]
		[DisplayName("Reset \"Permissions\"")]
		public bool ResetPermissions { get => _resetPermissions; set { _resetPermissions = value; RaisePropertyChanged(nameof(ResetPermissions)); } }

		[Category("Permissions")]
		public MonLocalClientAccessInfoPrototype[] ClientPermissions { get => _clientPermissions; set { _clientPermissions = value; RaisePropertyChanged(nameof(ClientPermissions)); } }

		public override bool CanPerform()
		{
			// ModifyPermissions alone is enough to allow the action, whatever the inherited Modify
			// flags say.
			if (ModifyPermissions)
				return true;

			return base.CanPerform();
		}
	}
}
