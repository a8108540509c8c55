/*
 * Holds static property-metadata tables (property name to MonObjectPropertyMetadata) and property
 * order lists for many object types, plus two reflection helpers that find them. A type opts in
 * with MonObjectMetadataAttribute: the attribute's Class names the holder type, and its Properties
 * and PropertiesOrder strings name public static fields on that holder. GetPropertiesMap walks a
 * type and, on request, its parent types, and merges every table it finds so that the first table
 * to supply a key wins. GetPropertiesOrderedList returns the one order list named on the type
 * itself. Two nested private classes define a device type and the collection that holds its
 * sub-devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using TimeZoneConverter;

namespace Briretec.Mos.Core.Metadata
{
	/// <summary>
	/// The helpers only find fields that are public and static, so any table or order list meant to
	/// be found by name through the attribute has to keep both modifiers.
	/// </summary>
	public static class MonObjectMetadata
	{
	    /// <summary>
	    /// Resolves the display order for a type through its own attribute only. The result is the
	    /// shared static list itself, not a copy, so a caller that changes it changes the order for
	    /// every later caller.
	    /// </summary>
	    public static List<string> GetPropertiesOrderedList(Type type)
	    {
	        // Passing false means an attribute on a base class is ignored here, unlike
	        // GetPropertiesMap, which can walk parent types; a derived type needs its own
	        // attribute to get an order list.
	        var metaAttr = type.GetCustomAttributes(typeof(MonObjectMetadataAttribute), false).FirstOrDefault() as MonObjectMetadataAttribute;
	        if (metaAttr == null)
	        {
	            throw new InvalidOperationException("ObjectMetadataAttribute is not specified for " + type.Namespace + "." + type.Name);
	        }
	        // The value is a field name such as "TagPropertiesOrder", looked up on metaAttr.Class
	        // rather than on the target type, so the lists can all live in one holder class.
	        var propertiesOrderName = metaAttr.PropertiesOrder;
	        // A null PropertiesOrder makes GetField throw ArgumentNullException before the checks
	        // below; a name that matches no public static field gives null and the "(1)" error.
	        var metaField = metaAttr.Class.GetField(propertiesOrderName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
	        if (metaField == null)
	        {
	            throw new InvalidOperationException("PropertiesOrder info is unspecified (1) for " + propertiesOrderName);
	        }
	        // The cast throws InvalidCastException if the named field exists but is not a
	        // List<string>; a field whose value is null falls through to the "(2)" error.
	        var map = (List<string>)metaField.GetValue(null);
	        if (map == null)
	        {
	            throw new InvalidOperationException("PropertiesOrder info is unspecified (2) for " + propertiesOrderName);
	        }
	        // Every failure path above throws, so a returned list is never null, though it may be
	        // empty.
	        return map;
	    }

		/// <summary>
		/// Builds one merged map of property metadata for targetType, and for its parents too when
		/// includeParents is true. Keys are combined first-come: the target type's own table is
		/// read first, so its entry for a name such as "ID" is kept over any parent entry with that
		/// name. mapName receives the field name of the first table found, or null if no visited
		/// type supplies one; in that case the result is an empty dictionary.
		/// </summary>
		public static Dictionary<string, MonObjectPropertyMetadata> GetPropertiesMap(Type targetType, bool includeParents, out string mapName)
		{
			// A new dictionary is built on each call, so callers may change the result without
			// touching the static tables; the metadata values inside it are still the shared
			// instances.
			var result = new Dictionary<string, MonObjectPropertyMetadata>();

			// The target type always comes first; parents follow in whatever order GetParentTypes
			// yields them, and that order decides which entry wins when two parents share a key.
			var propQuery = includeParents
				? targetType.ToEnumerable().Concat(targetType.GetParentTypes())
				: targetType.ToEnumerable();

			// An out parameter must be assigned on every path, and the null here also signals that
			// no table was found anywhere in the walk.
			mapName = null;
			foreach (var type in propQuery)
			{
				// As in GetPropertiesOrderedList, attributes are read without inheritance, but
				// here each visited type is checked on its own, which has much the same effect
				// when includeParents is true.
				var metaAttr = type.GetCustomAttributes(typeof(MonObjectMetadataAttribute), false).FirstOrDefault() as MonObjectMetadataAttribute;
				if (metaAttr != null)
				{
					var propMapName = metaAttr.Properties;
				    // A type may carry the attribute only for its order list; a null Properties
				    // name skips the type without error and leaves mapName unchanged.
				    if (propMapName != null)
					{
						// A non-null name that matches no public static field is treated as a hard
						// error rather than skipped, so a renamed table field makes every lookup
						// through that type throw.
						var metaField = metaAttr.Class.GetField(propMapName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
						if (metaField == null)
						{
							throw new InvalidOperationException("Properties info is unspecified (1) for " + propMapName);
						}
						// A table that is present but empty, such as
						// ObjectPrototypeGeneric3Properties, passes this point, adds no keys and
						// can still become mapName.
						var map = (Dictionary<string, MonObjectPropertyMetadata>)metaField.GetValue(null);
						if (map == null)
						{
							throw new InvalidOperationException("Properties info is unspecified (2) for " + propMapName);
						}
						// The filter is lazy and checks result as entries are added, but one
						// source dictionary cannot repeat a key, so the Add below never meets a
						// duplicate. Example: the child table has ID and Comment, and a parent has
						// ID and Enabled; the child's ID and Comment go in first, then only
						// Enabled is added from the parent.
						var appendQuery = map.Where(pair => !result.ContainsKey(pair.Key));
						foreach (var pair in appendQuery)
						{
							result.Add(pair.Key, pair.Value);
						}
						// Only the first table found sets mapName; with includeParents true this
						// is the target type's own table when it has one, otherwise the nearest
						// parent that has one.
						if (mapName == null)
						{
							mapName = propMapName;
						}
					}
				}
			}
			// The dictionary's enumeration order is not a display order; callers that need one use
			// GetPropertiesOrderedList.
			return result;
		}

		// <Briretec.Mos.Design.Generated.Metadata 3643>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> AliasProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"NamespaceIndex", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Pattern", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Replacement", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Type", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Lists the same five keys as AliasProperties, in the same sequence.
		/// </summary>
		public static readonly List<string> AliasPropertiesOrder = new List<string>(){
	"ID",
	"NamespaceIndex",
	"Pattern",
	"Replacement",
	"Type",
};

		/// <summary>
		/// Ten device settings; SubDevices and ReadsPerOneLoop are the two entries built with false
		/// as the first argument, and every entry uses the Standard editor.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> DeviceBaseProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Enabled", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"InterRequestDelay", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"RequestTimeout", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"WritesPerOneLoop", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ActionAfterCommLost", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"WriteMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"PollingMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"SubDevices", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
	{"ReadsPerOneLoop", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Holds only the two per-request item counts, with no ID. It is meant to be merged with
		/// another table such as DeviceBaseProperties through GetPropertiesMap, rather than used
		/// alone.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> CapacityDeviceProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ItemsPerRequest", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ItemsPerWrite", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Code is the only entry here with the Custom editor, and IsStrict is the only one built
		/// with false.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> ExpressionProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Comment", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"IsStrict", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
	{"Code", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"Modules", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Triggers", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ExecutionQueueSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"InputArguments", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"OutputArguments", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// LocalPermissions is listed here but is not a key of ExpressionProperties; it is the
		/// single key of LocalClientAccessObjectGeneric3Properties, so an order list can name keys
		/// that only a merged map supplies.
		/// </summary>
		public static readonly List<string> ExpressionPropertiesOrder = new List<string>(){
	"ID",
	"Comment",
	"DataType",
	"IsStrict",
	"Code",
	"Modules",
	"LocalPermissions",
	"Triggers",
	"ExecutionQueueSize",
	"InputArguments",
	"OutputArguments",
};

		/// <summary>
		/// Supplies just ID; PeriodicTriggerProperties and DataTriggerProperties below lack ID yet
		/// list it first in their order lists, so a merged map is what can supply it.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> ExpressionTriggerGeneric1Properties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Interval is the only key, and ID comes from another table when maps are merged.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> PeriodicTriggerProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"Interval", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Puts ID before Interval, although PeriodicTriggerProperties alone has no ID key.
		/// </summary>
		public static readonly List<string> PeriodicTriggerPropertiesOrder = new List<string>(){
	"ID",
	"Interval",
};

		/// <summary>
		/// Source is the only key.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> DataTriggerProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"Source", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// As with the periodic trigger, ID is listed ahead of a table that does not hold it.
		/// </summary>
		public static readonly List<string> DataTriggerPropertiesOrder = new List<string>(){
	"ID",
	"Source",
};

		/// <summary>
		/// This and the next four fields assign existing instances, not copies, so each pair shares
		/// one object. C# runs static initializers in textual order, so these must stay below their
		/// sources; moved above them, they would read null.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> GroupActionExpressionTriggerProperties =	ExpressionTriggerGeneric1Properties;

		/// <summary>
		/// Same instance as PeriodicTriggerProperties.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> GroupActionPeriodicTriggerProperties =	PeriodicTriggerProperties;

		/// <summary>
		/// Same list instance as PeriodicTriggerPropertiesOrder, so a change to one shows in both.
		/// </summary>
		public static readonly List<string> GroupActionPeriodicTriggerPropertiesOrder = PeriodicTriggerPropertiesOrder;

		/// <summary>
		/// Same instance as DataTriggerProperties.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> GroupActionExpressionDataTriggerProperties =	DataTriggerProperties;

		/// <summary>
		/// Same list instance as DataTriggerPropertiesOrder.
		/// </summary>
		public static readonly List<string> GroupActionExpressionDataTriggerPropertiesOrder = DataTriggerPropertiesOrder;

		/// <summary>
		/// ApplyToSubgroups is the first entry of each group-action order list below, though none
		/// of the other group-action tables hold it.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> GroupActionSettingsBaseProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ApplyToSubgroups", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Each setting is paired with a Modify flag, with the flag listed before its value, a
		/// pattern the group-action tables below repeat.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> TypedValueObjectGroupActionSettingsProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ModifyDataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyIsStrict", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"IsStrict", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Holds three keys, and only ResetPermissions has no value field of its own; these three
		/// close the tag, time-series and expression group-action order lists.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> ClientPermissionGroupActionSettingsProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ModifyPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ResetPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ClientPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// ConverterPrototype is the value that ModifyConverter guards; both appear in the tag and
		/// time-series order lists.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> ConverterGroupActionSettingsProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ModifyConverter", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ConverterPrototype", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Its two keys appear in the tag and time-series group-action order lists, but in neither
		/// of those types' own tables.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> HistoryObjectGroupActionSettingsProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ModifyHistoryAccessRights", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"HistoryAccessRights", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Twelve keys in six Modify/value pairs; the history, converter and permission settings
		/// shown in the order list below come from the other group-action tables.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> TagGroupActionSettingsProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ModifyDevice", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DevicePath", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyUpdateRate", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"UpdateRate", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyAccessRights", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"AccessRights", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyChangeTrigger", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ChangeTrigger", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyDataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyIsStrict", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"IsStrict", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Twenty names drawn from five tables: GroupActionSettingsBaseProperties, this type's
		/// table, HistoryObjectGroupActionSettingsProperties,
		/// ConverterGroupActionSettingsProperties and
		/// ClientPermissionGroupActionSettingsProperties.
		/// </summary>
		public static readonly List<string> TagGroupActionSettingsPropertiesOrder = new List<string>(){
	"ApplyToSubgroups",
	"ModifyDevice",
	"DevicePath",
	"ModifyUpdateRate",
	"UpdateRate",
	"ModifyAccessRights",
	"AccessRights",
	"ModifyHistoryAccessRights",
	"HistoryAccessRights",
	"ModifyConverter",
	"ConverterPrototype",
	"ModifyChangeTrigger",
	"ChangeTrigger",
	"ModifyDataType",
	"DataType",
	"ModifyIsStrict",
	"IsStrict",
	"ModifyPermissions",
	"ResetPermissions",
	"ClientPermissions",
};

		/// <summary>
		/// RepeatLastSample is the only entry in this file that uses the ComboBox editor. The four
		/// DataType and IsStrict entries are built with false, unlike the same keys in
		/// TypedValueObjectGroupActionSettingsProperties.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> TimeSeriesGroupActionSettingsProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ModifyStoreProvider", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"StoreProviderPath", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"LeaveAddressEmpty", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyDeadbandMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DeadbandMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyDeadband", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Deadband", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifySamplingMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"SamplingMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifySamplingDeltaFactor", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"SamplingDeltaFactor", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyRepeatLastSample", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"RepeatLastSample", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.ComboBox)},
	{"ModifyRepeatLastSampleFactor", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"RepeatLastSampleFactor", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyDataType", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
	{"DataType", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
	{"ModifyIsStrict", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
	{"IsStrict", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// DataType and IsStrict are placed early, after the store settings, while the deadband and
		/// sampling pairs follow the history and converter pairs.
		/// </summary>
		public static readonly List<string> TimeSeriesGroupActionSettingsPropertiesOrder = new List<string>(){
	"ApplyToSubgroups",
	"ModifyStoreProvider",
	"StoreProviderPath",
	"LeaveAddressEmpty",
	"ModifyDataType",
	"DataType",
	"ModifyIsStrict",
	"IsStrict",
	"ModifyHistoryAccessRights",
	"HistoryAccessRights",
	"ModifyConverter",
	"ConverterPrototype",
	"ModifyDeadbandMode",
	"DeadbandMode",
	"ModifyDeadband",
	"Deadband",
	"ModifySamplingMode",
	"SamplingMode",
	"ModifySamplingDeltaFactor",
	"SamplingDeltaFactor",
	"ModifyRepeatLastSample",
	"RepeatLastSample",
	"ModifyRepeatLastSampleFactor",
	"RepeatLastSampleFactor",
	"ModifyPermissions",
	"ResetPermissions",
	"ClientPermissions",
};

		/// <summary>
		/// Modules and triggers each have a Clear flag besides the Modify flag, and ModuleIds, not
		/// Modules, carries the value.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> ExpressionGroupActionSettingsProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ModifyDataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyIsStrict", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"IsStrict", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyExecutionQueueSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ExecutionQueueSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyModules", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ClearModules", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModuleIds", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ModifyTriggers", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ClearTriggers", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Triggers", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Sixteen names: ApplyToSubgroups first, then this type's twelve keys in table order, then
		/// the three permission keys.
		/// </summary>
		public static readonly List<string> ExpressionGroupActionSettingsPropertiesOrder = new List<string>(){
	"ApplyToSubgroups",
	"ModifyDataType",
	"DataType",
	"ModifyIsStrict",
	"IsStrict",
	"ModifyExecutionQueueSize",
	"ExecutionQueueSize",
	"ModifyModules",
	"ClearModules",
	"ModuleIds",
	"ModifyTriggers",
	"ClearTriggers",
	"Triggers",
	"ModifyPermissions",
	"ResetPermissions",
	"ClientPermissions",
};

		/// <summary>
		/// HistoryAccessRights is the single key; tag and time-series order lists include it
		/// although their own tables do not.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> HistoryObjectGeneric3Properties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"HistoryAccessRights", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		// Names of device properties that the metadata tables of the device parts share.
		public const string PropSslVerificationMode = "SslVerificationMode";
		/// <summary>
		/// Like the other Prop constants, the string matches the property name so that lookups by
		/// name agree with the tables.
		/// </summary>
		public const string PropCustomCaCertificate = "CustomCaCertificate";
		public const string PropClientCertificate = "ClientCertificate";
		/// <summary>
		/// "WriteMode" is also a key of DeviceBaseProperties; changing one string without the other
		/// makes them disagree.
		/// </summary>
		public const string PropWriteMode = "WriteMode";
		public const string PropPollingMode = "PollingMode";

		/// <summary>
		/// Maps three display labels to MonSslVerificationMode values, stored as object, so readers
		/// must cast back to the enum.
		/// </summary>
		public static readonly Dictionary<string, object> SslThreeOptions = new Dictionary<string, object>(){
	{"Accept Any", MonSslVerificationMode.AcceptAny},
	{"Custom CA", MonSslVerificationMode.CustomCa},
	{"Verify By OS", MonSslVerificationMode.VerifyByOs},
};

		/// <summary>
		/// Role is built with false and Permissions with true; ID is not here but heads the order
		/// list below.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> LocalClientAccessInfoProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"Permissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Role", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Shows ID before Role and Permissions, the reverse of the order in the table for those
		/// two keys.
		/// </summary>
		public static readonly List<string> LocalClientAccessInfoPropertiesOrder = new List<string>(){
	"ID",
	"Role",
	"Permissions",
};

		/// <summary>
		/// Keeps only Permissions, matching the one-entry order list below.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> LocalClientAccessInfoPrototypeProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"Permissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		public static readonly List<string> LocalClientAccessInfoPrototypePropertiesOrder = new List<string>(){
	"Permissions",
};

		/// <summary>
		/// LocalPermissions is the only key; it is the entry that the expression, tag and
		/// time-series order lists name at or near their end.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> LocalClientAccessObjectGeneric3Properties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"LocalPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// A single ID entry, built with false; OpcUaPropertiesOrder ends with ID, and this table
		/// holds that key.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> ManagerBaseProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Three keys shared by input and output arguments, which is why both order lists below are
		/// one list.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> MethodArgumentGeneric2Properties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Description", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Same three keys, in table order.
		/// </summary>
		public static readonly List<string> MethodInputArgumentPropertiesOrder = new List<string>(){
	"ID",
	"DataType",
	"Description",
};

		/// <summary>
		/// Assigns the input list's instance, so input and output arguments always show the same
		/// order and must stay below the list they copy, as static initializers run in textual
		/// order.
		/// </summary>
		public static readonly List<string> MethodOutputArgumentPropertiesOrder = MethodInputArgumentPropertiesOrder;

		/// <summary>
		/// Code uses the Custom editor, as it does in ExpressionProperties.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> ModuleProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Code", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
};

		public static readonly List<string> ModulePropertiesOrder = new List<string>(){
	"ID",
	"Code",
};

		/// <summary>
		/// Has no entries; GetPropertiesMap merges nothing from it, but it can still be the table
		/// that sets mapName.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> ObjectPrototypeGeneric3Properties =	new Dictionary<string, MonObjectPropertyMetadata>(){};

		/// <summary>
		/// TcpEndpointUrl is the only entry built with false; the certificate, security-policy,
		/// alias and certificate-list entries use the Custom editor.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> OpcUaProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"AllowAnonymousLogin", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"IsTcpEnabled", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxNotificationQueueSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxNotificationsPerPublish", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxMessageQueueSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MinSessionTimeout", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxSessionTimeout", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxSessionCount", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxSubscriptionCount", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxBrowseContinuationPoints", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MinSubscriptionLifetime", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxSubscriptionLifetime", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MinPublishingInterval", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxPublishingInterval", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MinSamplingInterval", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ChannelLifetime", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"OperationTimeout", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxStringLength", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxByteStringLength", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxArrayLength", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxMessageSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"SecurityTokenLifetime", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxBufferSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxHistoryContinuationPoints", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MinHistoryProcessingInterval", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxHistoryTimeDomain", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"TcpPort", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ServerCertificate", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"NoneSecurityPolicy", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"Basic128Rsa15SecurityPolicy", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"Basic256SecurityPolicy", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"Basic256Sha256SecurityPolicy", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"Aliases", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"AliasMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"AliasMaxExecutionTime", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Certificates", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"AutoAddClientCertificate", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ClientCertificateVerificationMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"AllowAnonymousServerObjectsAccess", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ServerObjectsAccessMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BrowseTagProperties", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BrowseTagGroupProperties", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BrowseTimeSeriesProperties", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BrowseTimeSeriesGroupProperties", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BrowseExpressionProperties", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BrowseExpressionGroupProperties", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"TcpEndpointUrl", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Regroups the keys rather than following the table, for example moving session limits
		/// ahead of notification limits and SecurityTokenLifetime next to OperationTimeout, and
		/// ends with ID, which OpcUaProperties does not hold.
		/// </summary>
		public static readonly List<string> OpcUaPropertiesOrder = new List<string>(){
	"AllowAnonymousLogin",
	"IsTcpEnabled",
	"MinSessionTimeout",
	"MaxSessionTimeout",
	"MaxSessionCount",
	"MaxBrowseContinuationPoints",
	"MaxNotificationQueueSize",
	"MaxNotificationsPerPublish",
	"MaxMessageQueueSize",
	"MaxSubscriptionCount",
	"MinSubscriptionLifetime",
	"MaxSubscriptionLifetime",
	"MinPublishingInterval",
	"MaxPublishingInterval",
	"MinSamplingInterval",
	"ChannelLifetime",
	"OperationTimeout",
	"SecurityTokenLifetime",
	"MaxStringLength",
	"MaxByteStringLength",
	"MaxArrayLength",
	"MaxMessageSize",
	"MaxBufferSize",
	"MaxHistoryContinuationPoints",
	"MinHistoryProcessingInterval",
	"MaxHistoryTimeDomain",
	"TcpPort",
	"ServerCertificate",
	"NoneSecurityPolicy",
	"Basic128Rsa15SecurityPolicy",
	"Basic256SecurityPolicy",
	"Basic256Sha256SecurityPolicy",
	"Aliases",
	"AliasMaxExecutionTime",
	"AliasMode",
	"Certificates",
	"AutoAddClientCertificate",
	"ClientCertificateVerificationMode",
	"BrowseTagProperties",
	"BrowseTagGroupProperties",
	"BrowseTimeSeriesProperties",
	"BrowseTimeSeriesGroupProperties",
	"BrowseExpressionProperties",
	"BrowseExpressionGroupProperties",
	"AllowAnonymousServerObjectsAccess",
	"ServerObjectsAccessMode",
	"TcpEndpointUrl",
	"ID",
};

		/// <summary>
		/// All but ID use the Custom editor; the permission keys come in pairs of a permission
		/// entry and a client-permission entry.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> RoleProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Description", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"GeneralPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"SecurityPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"SecurityClientPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"DevicePermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"DeviceClientPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"TagPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"TagClientPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"TimeSeriesPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"TimeSeriesClientPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"OpcUaPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"StorePermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"StoreClientPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"ScriptPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"ScriptClientPermissions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
};

		/// <summary>
		/// Follows the table's sequence exactly, sixteen names.
		/// </summary>
		public static readonly List<string> RolePropertiesOrder = new List<string>(){
	"ID",
	"Description",
	"GeneralPermissions",
	"SecurityPermissions",
	"SecurityClientPermissions",
	"DevicePermissions",
	"DeviceClientPermissions",
	"TagPermissions",
	"TagClientPermissions",
	"TimeSeriesPermissions",
	"TimeSeriesClientPermissions",
	"OpcUaPermissions",
	"StorePermissions",
	"StoreClientPermissions",
	"ScriptPermissions",
	"ScriptClientPermissions",
};

		/// <summary>
		/// SupportedHistoryRead is the only entry built with false; the backlog entries are grouped
		/// at the end.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> StoreProviderGeneric2Properties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"MaxBufferSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"WaitAfterWrite", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"WaitAfterError", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"SeriesPerRequest", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"SamplesPerRequest", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"InterRequestInterval", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BacklogFileSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BacklogFilesCount", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BacklogMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BacklogBufferSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"BacklogFlushPeriod", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"SupportedHistoryRead", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// IsStrict is the only entry built with false.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> TagProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Device", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DataAddress", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"UpdateRate", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ValueConverter", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"AccessRights", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Comment", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ChangeTrigger", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"IsStrict", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Adds HistoryAccessRights and LocalPermissions, which are not keys here and come from
		/// HistoryObjectGeneric3Properties and LocalClientAccessObjectGeneric3Properties in a
		/// merged map.
		/// </summary>
		public static readonly List<string> TagPropertiesOrder = new List<string>(){
	"ID",
	"Device",
	"DataAddress",
	"UpdateRate",
	"ValueConverter",
	"AccessRights",
	"HistoryAccessRights",
	"Comment",
	"ChangeTrigger",
	"DataType",
	"IsStrict",
	"LocalPermissions",
};

		/// <summary>
		/// DataType and IsStrict are both built with false here, while TagProperties builds
		/// DataType with true.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> TimeSeriesProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DataSource", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"StoreProvider", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"StoreAddress", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"ValueConverter", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Comment", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Deadband", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DeadbandMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"SamplingMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"SamplingDeltaFactor", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"RepeatLastSample", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"RepeatLastSampleFactor", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"DataType", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
	{"IsStrict", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Places DataType and IsStrict before the deadband and sampling settings, unlike the
		/// table, and adds HistoryAccessRights and LocalPermissions from other tables.
		/// </summary>
		public static readonly List<string> TimeSeriesPropertiesOrder = new List<string>(){
	"ID",
	"DataSource",
	"StoreProvider",
	"StoreAddress",
	"ValueConverter",
	"HistoryAccessRights",
	"Comment",
	"DataType",
	"IsStrict",
	"Deadband",
	"DeadbandMode",
	"SamplingMode",
	"SamplingDeltaFactor",
	"RepeatLastSample",
	"RepeatLastSampleFactor",
	"LocalPermissions",
};

		/// <summary>
		/// Only ID, built with false.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> TrackingObjectGeneric4Properties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Both entries use true here, while several type tables above build the same keys with
		/// false; when maps are merged, the first table read decides which entry is kept.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> TypedValueObjectGeneric3Properties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"DataType", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"IsStrict", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// PasswordHash and Salt are built with false; Roles uses the Custom editor.
		/// </summary>
		public static readonly Dictionary<string, MonObjectPropertyMetadata> UserProperties =	new Dictionary<string, MonObjectPropertyMetadata>(){
	{"ID", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"IsEnabled", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Standard)},
	{"Roles", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Custom)},
	{"PasswordHash", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
	{"Salt", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.Standard)},
};

		/// <summary>
		/// Keeps the table's sequence of five names.
		/// </summary>
		public static readonly List<string> UserPropertiesOrder = new List<string>(){
	"ID",
	"IsEnabled",
	"Roles",
	"PasswordHash",
	"Salt",
};

		// </Briretec.Mos.Design.Generated.Metadata 3643>

		private abstract class MonBrevityDevice : MonDeviceBase<MonDeviceManager, IMonRuntimeDeviceBase, IMonDevicePrototype, MonBrevityDeviceCollection, IMonSubDevice, IMonDataAddressBase>
		{
			/// <summary>
			/// Creates a device with MonInstanceOptions.AsNew(), for code that needs a new instance
			/// in a context.
			/// </summary>
			internal MonBrevityDevice(IMonContext context,
				MonTextId id)
				: base(context, id, MonInstanceOptions.AsNew())
			{
			}

			/// <summary>
			/// The second constructor takes an existing stamp and sub-device array and calls the
			/// base with no context or instance options.
			/// </summary>
			private MonBrevityDevice(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
				: base(id, stamp, subDevices)
			{
			}

			/// <summary>
			/// Both this method and ParseAddressCore throw, so any code path that asks this device
			/// for a prototype or parses an address fails with NotSupportedException.
			/// </summary>
			public override IMonDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// A get-only auto-property with no initializer or constructor assignment, so it
			/// returns 0.
			/// </summary>
			protected override int DefaultRequestTimeout
			{
				get;
			}

			/// <summary>
			/// Throws on every input, including null or empty strings.
			/// </summary>
			protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// No initializer or constructor assignment sets it, so it returns null.
			/// </summary>
			public override Type[] SubDeviceTypes
			{
				get;
			}

			/// <summary>
			/// The attribute names "Priority" as a plain string; the compiler does not check it, so
			/// renaming the property leaves the attribute naming the old name.
			/// </summary>
			[MonAspectSettings(RelatedProperties = new string[] {"Priority"})]
			private int _priority;

			/// <summary>
			/// Reads and writes the field with no range check, so any int, including negative
			/// values, is stored as given.
			/// </summary>
			public int Priority
			{
				get
				{
					return _priority;
				}
				set
				{
					_priority = value;
				}
			}
		}

		/// <summary>
		/// Keyed by MonTextId and holding IMonSubDevice items, with IMonDeviceBase as the owner
		/// type; it is the collection type argument given to MonDeviceBase above.
		/// </summary>
		private class MonBrevityDeviceCollection: MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
		{
			/// <summary>
			/// The items are passed to the base together with
			/// MonInternalCollectionKind.SimpleCollection, and the owner must be a
			/// MonBrevityDevice, though the base only needs the device interface.
			/// </summary>
			internal MonBrevityDeviceCollection(MonBrevityDevice owner, IEnumerable<IMonSubDevice> items)
				: base(owner, items, MonInternalCollectionKind.SimpleCollection)
			{
			}
		}
	}
}
