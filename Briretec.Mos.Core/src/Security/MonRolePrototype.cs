/*
 * Holds an editable copy of a role's fourteen permission sets and its description, so they can be
 * changed before a role object exists. Values arrive either from an existing MonRole through the
 * internal constructor or from JSON through the private constructor, and then sit in plain get/set
 * properties. When the base prototype instantiates, CreateObject asks the security manager for a
 * new role with the given id, and Fill then writes every property onto it after the base fill. The
 * two constructors and Fill name the same fifteen values, so a value added to one must be added to
 * all three.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Security
{
	/// <summary>
	/// Represents the unprotected state of a <see cref="MonRole"/>. The prototype class allows to define the state of an object
	/// before it is instantiated. Once it has been instantiated, the new instance of <see cref="MonRole"/> has a protected state. 
	/// </summary>
	public sealed class MonRolePrototype : MonObjectPrototype<MonSecurityManager, MonRole, MonTextId>, IMonCommonRole
	{
		#region Constructors

		/// <summary>
		/// Starts the prototype from an existing role: the base constructor receives the original
		/// and the settings, and each property then takes the original's value at the moment of
		/// construction.
		/// </summary>
		internal MonRolePrototype([NotNull]MonRole original, MonPrototypeSettings settings)
			: base(original, settings)
		{
			// The eight area permissions are assigned first and the six client access permissions
			// after them, in the same order as in the JSON constructor and in Fill, which makes a
			// missing line easy to spot.
			GeneralPermissions = original.GeneralPermissions;
			SecurityPermissions = original.SecurityPermissions;
			DevicePermissions = original.DevicePermissions;
			TagPermissions = original.TagPermissions;
			OpcUaPermissions = original.OpcUaPermissions;
			TimeSeriesPermissions = original.TimeSeriesPermissions;
			StorePermissions = original.StorePermissions;
			ScriptPermissions = original.ScriptPermissions;
			SecurityClientPermissions = original.SecurityClientPermissions;
			DeviceClientPermissions = original.DeviceClientPermissions;
			TagClientPermissions = original.TagClientPermissions;
			TimeSeriesClientPermissions = original.TimeSeriesClientPermissions;
			StoreClientPermissions = original.StoreClientPermissions;
			ScriptClientPermissions = original.ScriptClientPermissions;
			// Description is taken as it is, so a null or empty description stays null or empty.
			Description = original.Description;
		}

		/// <summary>
		/// Json.NET calls this constructor during deserialization and matches each parameter to a
		/// JSON property by name, ignoring case, so renaming a property or a parameter breaks that
		/// match. The base receives the original's id and the child prototypes instead of a role
		/// object.
		/// </summary>
		[JsonConstructor]
		private MonRolePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonGeneralPermissions generalPermissions, 
			MonSecurityPermissions securityPermissions, MonDevicePermissions devicePermissions, MonTagPermissions tagPermissions, MonOpcUaPermissions opcUaPermissions, 
			MonTimeSeriesPermissions timeSeriesPermissions, MonStorePermissions storePermissions, MonScriptPermissions scriptPermissions, 
			MonClientAccessPermissions securityClientPermissions, MonClientAccessPermissions deviceClientPermissions, MonClientAccessPermissions tagClientPermissions, 
			MonClientAccessPermissions timeSeriesClientPermissions, MonClientAccessPermissions storeClientPermissions, 
			MonClientAccessPermissions scriptClientPermissions, string description)
			: base(originalId, childPrototypes, settings)
		{
			// The arguments are assigned without checks; a property absent from the JSON arrives
			// as its type's default value, for example null for description.
			GeneralPermissions = generalPermissions;
			SecurityPermissions = securityPermissions;
			DevicePermissions = devicePermissions;
			TagPermissions = tagPermissions;
			OpcUaPermissions = opcUaPermissions;
			TimeSeriesPermissions = timeSeriesPermissions;
			StorePermissions = storePermissions;
			ScriptPermissions = scriptPermissions;
			SecurityClientPermissions = securityClientPermissions;
			DeviceClientPermissions = deviceClientPermissions;
			TagClientPermissions = tagClientPermissions;
			TimeSeriesClientPermissions = timeSeriesClientPermissions;
			StoreClientPermissions = storeClientPermissions;
			ScriptClientPermissions = scriptClientPermissions;
			Description = description;
		}

		#endregion

		#region MonObjectPrototype

		/// <summary>Creates the object using the object's owner.</summary>
		protected override MonRole CreateObject(MonSecurityManager owner, MonTextId newId, MonInstanceOptions options)
		{
			// The owning security manager builds the role with newId and the options. The
			// permissions and description are not set here, because Fill applies them once this
			// call has returned.
			return owner.CreateRoleInternal(newId, options);
		}

		/// <summary>Fills up the prototype to become the actual object. The <see cref="CreateObject"/> method must have been called before.</summary>
		protected override void Fill(MonRole newObject)
		{
			// The base fill runs first so that its state is in place before the role-specific
			// values are written.
			base.Fill(newObject);
			// Each property is copied onto the new role, one for one with the properties declared
			// below.
			newObject.GeneralPermissions = GeneralPermissions;
			newObject.SecurityPermissions = SecurityPermissions;
			newObject.DevicePermissions = DevicePermissions;
			newObject.TagPermissions = TagPermissions;
			newObject.OpcUaPermissions = OpcUaPermissions;
			newObject.TimeSeriesPermissions = TimeSeriesPermissions;
			newObject.StorePermissions = StorePermissions;
			newObject.ScriptPermissions = ScriptPermissions;
			newObject.SecurityClientPermissions = SecurityClientPermissions;
			newObject.DeviceClientPermissions = DeviceClientPermissions;
			newObject.TagClientPermissions = TagClientPermissions;
			newObject.TimeSeriesClientPermissions = TimeSeriesClientPermissions;
			newObject.StoreClientPermissions = StoreClientPermissions;
			newObject.ScriptClientPermissions = ScriptClientPermissions;
			// Description is written last and is passed on unchanged, including null.
			newObject.Description = Description;
		}

		#endregion

		#region IMonCommonRole

		/// <summary>See <see cref="MonRole.GeneralPermissions"/>.</summary>
		public MonGeneralPermissions GeneralPermissions { get; set; }
		/// <summary>See <see cref="MonRole.SecurityPermissions"/>.</summary>
		public MonSecurityPermissions SecurityPermissions { get; set; }
		/// <summary>See <see cref="MonRole.DevicePermissions"/>.</summary>
		public MonDevicePermissions DevicePermissions { get; set; }
		/// <summary>See <see cref="MonRole.TagPermissions"/>.</summary>
		public MonTagPermissions TagPermissions { get; set; }
		/// <summary>See <see cref="MonRole.OpcUaPermissions"/>.</summary>
		public MonOpcUaPermissions OpcUaPermissions { get; set; }
		/// <summary>See <see cref="MonRole.TimeSeriesPermissions"/>.</summary>
		public MonTimeSeriesPermissions TimeSeriesPermissions { get; set; }
		/// <summary>See <see cref="MonRole.StorePermissions"/>.</summary>
		public MonStorePermissions StorePermissions { get; set; }
		/// <summary>See <see cref="MonRole.ScriptPermissions"/>.</summary>
		public MonScriptPermissions ScriptPermissions { get; set; }
		/// <summary>See <see cref="MonRole.SecurityClientPermissions"/>.</summary>
		public MonClientAccessPermissions SecurityClientPermissions { get; set; }
		/// <summary>See <see cref="MonRole.DeviceClientPermissions"/>.</summary>
		public MonClientAccessPermissions DeviceClientPermissions { get; set; }
		/// <summary>See <see cref="MonRole.TagClientPermissions"/>.</summary>
		public MonClientAccessPermissions TagClientPermissions { get; set; }
		/// <summary>See <see cref="MonRole.TimeSeriesClientPermissions"/>.</summary>
		public MonClientAccessPermissions TimeSeriesClientPermissions { get; set; }
		/// <summary>See <see cref="MonRole.StoreClientPermissions"/>.</summary>
		public MonClientAccessPermissions StoreClientPermissions { get; set; }
		/// <summary>See <see cref="MonRole.ScriptClientPermissions"/>.</summary>
		public MonClientAccessPermissions ScriptClientPermissions { get; set; }
		/// <summary>See <see cref="MonRole.Description"/>.</summary>
		public string Description { get; set; }

		#endregion
	}
}
