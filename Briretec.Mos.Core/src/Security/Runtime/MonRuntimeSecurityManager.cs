/*
 * Runtime-side objects for the security area: a manager wrapper and a role that exposes the role's
 * design-time settings as runtime properties. MonRuntimeSecurityManager adds only its access
 * category and its OPC UA organize type. MonRuntimeRole keeps fifteen property projections. The
 * constructor builds each projection from the creator's property info. UpdateSnapshotCore copies
 * the current prototype's values into them, and FillProperties publishes the same fifteen
 * instances.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Security.Runtime {
#region RuntimeObject
	/// <summary>
	/// The constructor is internal, so only this assembly can create the manager, and only from a
	/// MonSecurityManager.
	/// </summary>
	public class MonRuntimeSecurityManager : MonRuntimeManager<MonSecurityManager, MonManagerPrototype<MonSecurityManager>, MonRuntimeInfo>, IMonRuntimeOpcUaOrganize {
		internal MonRuntimeSecurityManager(MonSecurityManager creator) : base(creator) { }

		/// <summary>
		/// Sealed, so derived managers cannot move out of the Security access category.
		/// </summary>
		public sealed override MonClientAccessCategory Category => MonClientAccessCategory.Security;

		/// <summary>
		/// Reported as a Folder, while a role reports Structure.
		/// </summary>
		public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Folder;
	}
#endregion

#region RuntimeObject
	/// <summary>
	/// Each of the fifteen fields below must appear in three places: the constructor,
	/// UpdateSnapshotCore and FillProperties. A field missing from the constructor stays null and
	/// makes the other two fail. A field missing from FillProperties is updated but never exposed.
	/// </summary>
	public sealed class MonRuntimeRole : MonRuntimeObject<MonRole, MonRolePrototype, MonRuntimeInfo>, IMonRuntimeOpcUaOrganize {
		private readonly MonRuntimeSimpleDesignProperty _generalPermissions;
		private readonly MonRuntimeSimpleDesignProperty _securityPermissions;
		private readonly MonRuntimeSimpleDesignProperty _devicePermissions;
		private readonly MonRuntimeSimpleDesignProperty _tagPermissions;
		private readonly MonRuntimeSimpleDesignProperty _opcUaPermissions;
		private readonly MonRuntimeSimpleDesignProperty _description;
		private readonly MonRuntimeSimpleDesignProperty _timeSeriesPermissions;
		private readonly MonRuntimeSimpleDesignProperty _storePermissions;
		private readonly MonRuntimeSimpleDesignProperty _scriptPermissions;
		
		/// <summary>
		/// Client-permission projections form a second group and are handled after the first nine
		/// in every method.
		/// </summary>
		private readonly MonRuntimeSimpleDesignProperty _securityClientPermissions;
		private readonly MonRuntimeSimpleDesignProperty _deviceClientPermissions;
		private readonly MonRuntimeSimpleDesignProperty _tagClientPermissions;
		private readonly MonRuntimeSimpleDesignProperty _timeSeriesClientPermissions;
		private readonly MonRuntimeSimpleDesignProperty _storeClientPermissions;
		private readonly MonRuntimeSimpleDesignProperty _scriptClientPermissions;

		/// <summary>
		/// For each property, the lambda picks the creator's property info, and
		/// CreateDesignPropertyProjection turns it into a runtime property. The fields are
		/// readonly, so these projections are the only ones the object ever holds.
		/// </summary>
		public MonRuntimeRole([NotNull] MonRole creator) : base(creator) {
			var propInfoGeneralPermissions = creator.GetPropertyInfo(x => x.GeneralPermissions);
			_generalPermissions = this.CreateDesignPropertyProjection(propInfoGeneralPermissions);

			var propInfoSecurityPermissions = creator.GetPropertyInfo(x => x.SecurityPermissions);
			_securityPermissions = this.CreateDesignPropertyProjection(propInfoSecurityPermissions);

			var propInfoDevicePermissions = creator.GetPropertyInfo(x => x.DevicePermissions);
			_devicePermissions = this.CreateDesignPropertyProjection(propInfoDevicePermissions);

			var propInfoTagPermissions = creator.GetPropertyInfo(x => x.TagPermissions);
			_tagPermissions = this.CreateDesignPropertyProjection(propInfoTagPermissions);

			var propInfoOpcUaPermissions = creator.GetPropertyInfo(x => x.OpcUaPermissions);
			_opcUaPermissions = this.CreateDesignPropertyProjection(propInfoOpcUaPermissions);
			
			var propInfoDescription = creator.GetPropertyInfo(x => x.Description);
			_description = this.CreateDesignPropertyProjection(propInfoDescription);

			var propInfoTimeSeriesPermissions = creator.GetPropertyInfo(x => x.TimeSeriesPermissions);
			_timeSeriesPermissions = this.CreateDesignPropertyProjection(propInfoTimeSeriesPermissions);
			
			var propInfoStorePermissions = creator.GetPropertyInfo(x => x.StorePermissions);
			_storePermissions = this.CreateDesignPropertyProjection(propInfoStorePermissions);

			var propInfoScriptPermissions = creator.GetPropertyInfo(x => x.ScriptPermissions);
			_scriptPermissions = this.CreateDesignPropertyProjection(propInfoScriptPermissions);

			var propInfoSecurityClientPermissions = creator.GetPropertyInfo(x => x.SecurityClientPermissions);
			_securityClientPermissions = this.CreateDesignPropertyProjection(propInfoSecurityClientPermissions);

			var propInfoDeviceClientPermissions = creator.GetPropertyInfo(x => x.DeviceClientPermissions);
			_deviceClientPermissions = this.CreateDesignPropertyProjection(propInfoDeviceClientPermissions);

			var propInfoTagClientPermissions = creator.GetPropertyInfo(x => x.TagClientPermissions);
			_tagClientPermissions = this.CreateDesignPropertyProjection(propInfoTagClientPermissions);

			var propInfoTimeSeriesClientPermissions = creator.GetPropertyInfo(x => x.TimeSeriesClientPermissions);
			_timeSeriesClientPermissions = this.CreateDesignPropertyProjection(propInfoTimeSeriesClientPermissions);
			
			var propInfoStoreClientPermissions = creator.GetPropertyInfo(x => x.StoreClientPermissions);
			_storeClientPermissions = this.CreateDesignPropertyProjection(propInfoStoreClientPermissions);

			var propInfoScriptClientPermissions = creator.GetPropertyInfo(x => x.ScriptClientPermissions);
			_scriptClientPermissions = this.CreateDesignPropertyProjection(propInfoScriptClientPermissions);
		}

		/// <summary>
		/// The base snapshot update runs first, then each projection gets its value from
		/// curPrototype. prevPrototype is not read here, so all fifteen values are passed on every
		/// update, whether or not they changed.
		/// </summary>
		protected override void UpdateSnapshotCore(MonRole creator, MonRolePrototype prevPrototype, MonRolePrototype curPrototype) {
			base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

			_generalPermissions.UpdateValue(curPrototype.GeneralPermissions);
			_securityPermissions.UpdateValue(curPrototype.SecurityPermissions);
			_devicePermissions.UpdateValue(curPrototype.DevicePermissions);
			_tagPermissions.UpdateValue(curPrototype.TagPermissions);
			_opcUaPermissions.UpdateValue(curPrototype.OpcUaPermissions);
			_description.UpdateValue(curPrototype.Description);
			_timeSeriesPermissions.UpdateValue(curPrototype.TimeSeriesPermissions);
			_storePermissions.UpdateValue(curPrototype.StorePermissions);
			_scriptPermissions.UpdateValue(curPrototype.ScriptPermissions);
			
			// Client permissions are updated after the general group, matching the constructor's
			// order.
			_securityClientPermissions.UpdateValue(curPrototype.SecurityClientPermissions);
			_deviceClientPermissions.UpdateValue(curPrototype.DeviceClientPermissions);
			_tagClientPermissions.UpdateValue(curPrototype.TagClientPermissions);
			_timeSeriesClientPermissions.UpdateValue(curPrototype.TimeSeriesClientPermissions);
			_storeClientPermissions.UpdateValue(curPrototype.StoreClientPermissions);
			_scriptClientPermissions.UpdateValue(curPrototype.ScriptClientPermissions);
		}

		/// <summary>
		/// Adds the same instances that UpdateSnapshotCore writes to, so values pushed there are
		/// what the collection shows. Base properties are added first.
		/// </summary>
		protected override void FillProperties(MonRuntimeObjectPropertyCollection properties) {
			base.FillProperties(properties);

			properties.Add(_generalPermissions);
			properties.Add(_securityPermissions);
			properties.Add(_devicePermissions);
			properties.Add(_tagPermissions);
			properties.Add(_opcUaPermissions);
			properties.Add(_description);
			properties.Add(_timeSeriesPermissions);
			properties.Add(_storePermissions);
			properties.Add(_scriptPermissions);
			
			// The client-permission group closes the list, which gives fifteen role properties
			// after the base ones.
			properties.Add(_securityClientPermissions);
			properties.Add(_deviceClientPermissions);
			properties.Add(_tagClientPermissions);
			properties.Add(_timeSeriesClientPermissions);
			properties.Add(_storeClientPermissions);
			properties.Add(_scriptClientPermissions);
		}

		/// <summary>
		/// A role does no work when it starts running. Its state comes only from snapshot updates.
		/// </summary>
		protected override void RunCore(bool isStarting) { }

		/// <summary>
		/// Likewise, no cleanup is needed when the role goes dead.
		/// </summary>
		protected override void DeadCore(bool isStopping) { }

		public sealed override MonClientAccessCategory Category => MonClientAccessCategory.Security;
		
		/// <summary>
		/// Organized as a Structure, unlike the manager's Folder.
		/// </summary>
		public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Structure;
		
		/// <summary>
		/// Delegates to MonRole.IsSuperRole with KnownCreator and is recomputed on each read, so it
		/// follows the role currently behind this object.
		/// </summary>
		public bool IsAdmin => MonRole.IsSuperRole(KnownCreator);
	}
#endregion
}
