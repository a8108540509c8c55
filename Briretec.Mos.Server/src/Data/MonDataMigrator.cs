/*
 * Brings a stored JSON configuration document up to data version 2.0 and revision 131 by editing
 * its JSON tree in place. UpdateJsonOrNothing reads an optional leading version comment and the
 * root object. It then runs, in ascending order, every version step whose gate is at or above the
 * file's version: a 1.2 file passes through all of them, while a 1.13 file gets only the revision
 * 131 and 2.0 steps. The steps share the Legacy_ lookup helpers, which walk Json.NET
 * typed-collection and "$type" layouts. The 2.0 step drives two passes of
 * RecursiveObjectProcessing over one shared argument object. Static helpers also read version
 * markers, build legacy serializer settings, and find the admin user or a manager object in stored
 * sections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.DataModel.Composer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Server.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Server.Data
{
    public class MonDataMigrator : IDisposable
    {
        /// <summary>
        /// These are the gate versions checked in UpdateJsonOrNothing. No step targets 1.7, 1.9 or
        /// 1.11 by itself; files at those versions simply run the next gated step.
        /// </summary>
        public static readonly Version Version1dot1 = new Version(1, 1);
        public static readonly Version Version1dot2 = new Version(1, 2);
        public static readonly Version Version1dot3 = new Version(1, 3);
        public static readonly Version Version1dot4 = new Version(1, 4);
        public static readonly Version Version1dot5 = new Version(1, 5);
        public static readonly Version Version1dot6 = new Version(1, 6);
        public static readonly Version Version1dot7 = new Version(1, 7);
        public static readonly Version Version1dot8 = new Version(1, 8);
        public static readonly Version Version1dot9 = new Version(1, 9);
        public static readonly Version Version1dot10 = new Version(1, 10);
        public static readonly Version Version1dot11 = new Version(1, 11);
        public static readonly Version Version1dot12 = new Version(1, 12);
        public static readonly Version Version1dot13 = new Version(1, 13);
        public static readonly Version Version2dot0 = new Version(2, 0);

        /// <summary>
        /// Files newer than this are rejected in UpdateJsonOrNothing, and every older file is
        /// marked as needing an update.
        /// </summary>
        public static readonly Version LastVersion = Version2dot0;

        /// <summary>
        /// Revision threshold below which UpdateToVersion1dot13Revision131 edits iec104 objects. It
        /// equals LAST_REVISION, which is written into the root "revision" property after
        /// migration.
        /// </summary>
        public const int REVISION_131 = 131;
        public const string VERSION_MARKER = "version=";
        public const string COMMENTS_FORMAT = "/* version={0} */";
        public const string LEGACY_FILE_NAME = "data.json";
        public const int LAST_REVISION = 131;

        /// <summary>
        /// Optional progress sink. Every use is null-conditional, so a null reporter just turns off
        /// stage and operation-count updates.
        /// </summary>
        private readonly MonProgressReporter _reporter;

        public MonDataMigrator(MonProgressReporter reporter)
        {
            _reporter = reporter;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns the roles array by walking root "Roles" into its first object, then that
        /// object's last property, then its first array. This matches the {"$type":...,
        /// "$values":[...]} wrapper Json.NET writes for typed collections. A missing level makes
        /// First throw InvalidOperationException.
        /// </summary>
        [SuppressMessage(
            "Style", "IDE0051:Удалите неиспользуемые закрытые члены",
            Justification = "Фактически используется")]
        private JArray Legacy_GetRoles(JObject root)
        {
            return root.Children<JProperty>()
                .First(x => x.Name == "Roles")
                .Children<JObject>()
                .First()
                .Children<JProperty>()
                .Last().Children<JArray>()
                .First();
        }

        /// <summary>
        /// Scans the roles array for the role whose "ID" string equals the super-user role id. A
        /// role without "ID" makes First throw. No match raises ArgumentException, so a step that
        /// needs the admin role cannot silently skip it.
        /// </summary>
        [SuppressMessage(
            "Style", "IDE0051:Удалите неиспользуемые закрытые члены",
            Justification = "Фактически используется")]
        private JObject Legacy_GetAdminRole(JObject root)
        {
            foreach (var roleJObject in Legacy_GetRoles(root).Children<JObject>())
            {
                var idValue = roleJObject.Children<JProperty>()
                    .First(x => x.Name == @"ID")
                    .Value.Value<string>();

                if (idValue == MonRole.SuperUserRoleId.Text)
                {
                    return roleJObject;
                }
            }

            throw new ArgumentException(@"Can not update data file: admin role not found", nameof(root));
        }

        /// <summary>
        /// Same typed-collection walk as Legacy_GetRoles, applied to the root "Users" property.
        /// </summary>
        [SuppressMessage(
            "Style", "IDE0051:Удалите неиспользуемые закрытые члены",
            Justification = "Фактически используется")]
        private JArray Legacy_GetUsers(JObject json)
        {
            return json.Children<JProperty>()
                .First(x => x.Name == "Users")
                .Children<JObject>()
                .First()
                .Children<JProperty>()
                .Last().Children<JArray>()
                .First();
        }

        /// <summary>
        /// Finds the super-user by comparing each user's "ID" token text with MonUser.SuperUserId.
        /// It throws ArgumentException when no user matches.
        /// </summary>
        [SuppressMessage(
            "Style", "IDE0051:Удалите неиспользуемые закрытые члены",
            Justification = "Фактически используется")]
        private JObject Legacy_GetAdminUser(JObject json)
        {
            foreach (var userJObject in Legacy_GetUsers(json).Children<JObject>())
            {
                var id = userJObject.Children<JProperty>()
                    .First(x => x.Name == @"ID")
                    .Value.ToString();

                if (id == MonUser.SuperUserId.Text)
                {
                    return userJObject;
                }
            }
            throw new ArgumentException(@"Unable to found admin user", nameof(json));
        }

        /// <summary>
        /// Returns the first entry of the admin user's own "Roles" typed collection and requires
        /// its "$type" to be exactly the MonUserRole name in the Briretec.Mos.Core assembly.
        /// UpdateToVersion2dot0 keeps this exact JObject instance so it can recognise it by
        /// reference during stamping.
        /// </summary>
        [SuppressMessage(
            "Style", "IDE0051:Удалите неиспользуемые закрытые члены",
            Justification = "Фактически используется")]
        private JObject Legacy_GetAdminUserRole(JObject json)
        {
            const string @token = "$type";

            var adminUser = Legacy_GetAdminUser(json);
            var adminUserRole = adminUser.Children<JProperty>()
                .First(x => x.Name == "Roles")
                .Children<JObject>()
                .First()
                .Children<JProperty>()
                .Last()
                .Children<JArray>()
                .First()
                .Children<JObject>()
                .First();

            // A missing "$type" gives a null name, which fails the comparison below and throws.
            var adminUserRoleTypeName = (string)adminUserRole[token];

            const string expectedTypeName = "Briretec.Mos.Core.Security.MonUserRole, Briretec.Mos.Core";

            if (adminUserRoleTypeName != expectedTypeName)
            {
                throw new SomethingWentWrongException(@"Unable to find AdminUserRole");
            }

            return adminUserRole;
        }

        /// <summary>
        /// Depth-first search that appends to result every descendant JObject whose "$type" equals
        /// typeName. Recursion runs before the test, so deeper matches are added before their
        /// ancestors. The start token itself is never tested, only its descendants.
        /// </summary>
        [SuppressMessage(
            "Style", "IDE0051:Удалите неиспользуемые закрытые члены",
            Justification = "Фактически используется")]
        private void Legacy_FindJsonByTypeToken(JToken start, string typeName, IList<JObject> result)
        {
            const string typeToken = "$type";

            // Enumerating a JToken yields its children: an object's properties, a property's value
            // and an array's items. So objects are reached both as property values and as array
            // items.
            foreach (var jToken in start)
            {
                this.Legacy_FindJsonByTypeToken(jToken, typeName, result);
                
                if (!(jToken is JObject obj))
                {
                    continue;
                }

                if (!(obj.ContainsKey(typeToken)))
                {
                    continue;
                }

                // The comparison is exact and ordinal, so a wildcard name such as "SnmpReq, *"
                // matches only objects stored with that same text.
                var type = string.Equals(obj[typeToken].Value<string>(), typeName, StringComparison.Ordinal);
                if (!type)
                {
                    continue;
                }
                result.Add(obj);
            }
        }

        /// <summary>
        /// Pre-order walk: each descendant object carrying "$type" is passed to processing with its
        /// type token and the shared args before its children are visited. The start token is never
        /// processed itself.
        /// </summary>
        private void RecursiveObjectProcessing<T>(JToken start, T args, Action<JObject, JToken, T> processing)
        {
            const string typeToken = "$type";
            foreach (var jToken in start)
            {
                if (jToken is JObject obj && obj.TryGetValue(typeToken, out var typeName))
                {
                    processing(obj, typeName, args);
                }

                // Counted once per visited token of any kind, so the reported operation count
                // grows with the whole document, not only with matched objects.
                _reporter?.UpdateOperationCount();
                this.RecursiveObjectProcessing(jToken, args, processing);
            }
        }

        /// <summary>
        /// Replaces the value only when the property already exists and reports whether it did; it
        /// never adds a property.
        /// </summary>
        private bool SetPropertyOrNothing(JObject subject, string propertyName, JValue value)
        {
            var prop = subject.Property(propertyName);
            if (prop != null)
            {
                prop.Value = value;
                return true;
            }
            return false;
        }
    
        /// <summary>
        /// A missing property yields false with default(T). A present one is converted with
        /// Value&lt;T&gt;, which throws if its token cannot be converted to T.
        /// </summary>
        private bool GetPropertyOrNothing<T>(JObject subject, string propertyName, out T value)
        {
            if (subject[propertyName] is { } nameToken)
            {
                value = nameToken.Value<T>();
                return true;
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Shared state for one UpdateToVersion2dot0 run. It holds the counter for newly issued
        /// stamp serials, the admin user role instance (compared by reference), and the server id
        /// built into every new stamp.
        /// </summary>
        private class MonSerialProcessingArgs
        {
            public long ActualSerialNumber;
            public JObject AdminUserRole;
            public Guid ServerUuid;
        }

        /// <summary>
        /// The base client rights come from the role's old DataAccessPermissions; the cast throws
        /// if that key is missing. Browsing and ReadDiagnostic are always granted, whatever the old
        /// flags.
        /// </summary>
        private MonClientAccessPermissions GetBaseClientAccess(JToken role)
        {
            var permissions = (MonDataAccessPermissionsObsolete)((JValue)role[@"DataAccessPermissions"]!).ToObject<MonDataAccessPermissionsObsolete>()!;
            // Starts from no rights and translates each old flag separately. For example, old
            // Read|Write yields ReadValue|WriteValue|Browsing|ReadDiagnostic.
            var outputPermissions = (MonClientAccessPermissions)0;

            if (permissions.HasFlag(MonDataAccessPermissionsObsolete.Read))
            {
                outputPermissions |= MonClientAccessPermissions.ReadValue;
            }

            if (permissions.HasFlag(MonDataAccessPermissionsObsolete.Write))
            {
                outputPermissions |= MonClientAccessPermissions.WriteValue;
            }

            // The old Browsing flag maps to Execute, not to Browsing; Browsing is granted below in
            // every case.
            if (permissions.HasFlag(MonDataAccessPermissionsObsolete.Browsing))
            {
                outputPermissions |= MonClientAccessPermissions.Execute;
            }

            outputPermissions |= MonClientAccessPermissions.Browsing;

            if (permissions.HasFlag(MonDataAccessPermissionsObsolete.WriteDiagnostics))
            {
                outputPermissions |= MonClientAccessPermissions.WriteDiagnostic;
            }

            outputPermissions |= MonClientAccessPermissions.ReadDiagnostic;

            return outputPermissions;
        }


        /// <summary>
        /// A root without "revision" counts as revision 0, so such files always fall below
        /// LAST_REVISION and get the revision property written.
        /// </summary>
        private int GetJsonDataRevision(JObject root)
        {
            if (!root.ContainsKey(@"revision"))
            {
                return 0;
            }

            return root[@"revision"].Value<int>();
        }

        public static Version Legacy_GetDataFileVersion(string json)
        {
            const string marker = @"version=";
            const string comment = @"/*";
            const string commentEnd = @"*/";

            if (json.StartsWith(comment, StringComparison.OrdinalIgnoreCase))
            {
                var markerStart = json.IndexOf(comment, StringComparison.OrdinalIgnoreCase);

                if (markerStart == -1)
                {
                    throw new ArgumentException(nameof(json));
                }

                var markerEnd = json.IndexOf(commentEnd, markerStart, StringComparison.OrdinalIgnoreCase);
                if (markerEnd == -1)
                {
                    throw new ArgumentException(nameof(json));
                }

                var markerText = json.Substring(markerStart, markerEnd + commentEnd.Length).Trim();
                // Lines are split only on the platform's Environment.NewLine, so a block written
                // with other line endings stays a single line.
                var lines = markerText.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                foreach (var line in lines)
                {
                    var lowerLine = line.ToLowerInvariant();
                    if (lowerLine.Contains(marker))
                    {
                        var startIndex = lowerLine.IndexOf(marker, StringComparison.OrdinalIgnoreCase) + marker.Length;
                        var length = lowerLine.Length - startIndex;
                        return Version.Parse(lowerLine.Substring(startIndex, length).Trim());
                    }
                }

                throw new ArgumentException(nameof(json));
            }
            else
            {
                return Version1dot1;
            }
        }

        public static Version ParseVersionFromJsonComments (JValue comments)
        {
            const string marker = @"version=";

            if (comments == null)
            {
                return Version1dot1;
            }

            var rawComments = comments.Value<string>();
            if (string.IsNullOrWhiteSpace(rawComments))
            {
                return Version1dot1;
            }

            var markerStart = rawComments.IndexOf(marker, StringComparison.OrdinalIgnoreCase) + marker.Length; 
            
            var versionString = rawComments.Substring(markerStart, rawComments.Length - markerStart).Trim();
            
            return Version.Parse(versionString);
        }

        /// <summary>
        /// Settings for the legacy format: type names on every object and collection, short
        /// assembly names, and collections replaced rather than merged. Non-public default
        /// constructors are allowed, and MonJsonTypeBinder maps between types and stored names.
        /// </summary>
        public static JsonSerializerSettings Legacy_GetSerializationSettings()
        {
            return new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                SerializationBinder = new MonJsonTypeBinder(),
                Formatting = Formatting.None
            };
        }

        /// <summary>
        /// Builds a fresh serializer and contract resolver on each call, so no serializer state is
        /// shared between deserializations.
        /// </summary>
        public static IMonObjectTreeInfo Legacy_Deserialize(JObject root, IMonContext context)
        {
            var serializer = JsonSerializer.Create(Legacy_GetSerializationSettings());
            var contractResolver = new MonInputFormatterContractResolver();
            contractResolver.SpecifyContext(context);
            serializer.ContractResolver = contractResolver;
            return root.ToObject<IMonObjectTreeInfo>(serializer);
        }

        /// <summary>
        /// Version 1.3 step. Every role gains the UpdateSettings, ConnectOrSync and Restart general
        /// permissions. Users without a "Salt" get one taken from their "Stamp". Old LONG and SHORT
        /// tag data types are renamed to DINT and INT.
        /// </summary>
        private void UpdateToVersion1dot3(JObject jobj)
        {
            foreach (var securityRole in Legacy_GetRoles(jobj)
                .Children<JObject>())
            {
                var property = securityRole.Children<JProperty>()
                    .First(x => x.Name == @"GeneralPermissions");
                var flagsValue = (MonGeneralPermissions)((JValue)property.Value).Value;

                // Each missing flag is OR-ed in and written back; a role that already has all
                // three is left as is. Example: a role with only UpdateSettings ends with
                // UpdateSettings|ConnectOrSync|Restart.
                if (!flagsValue.HasFlag(MonGeneralPermissions.UpdateSettings))
                {
                    flagsValue |= MonGeneralPermissions.UpdateSettings;
                    property.Value = new JValue(flagsValue);
                }

                if (!flagsValue.HasFlag(MonGeneralPermissions.ConnectOrSync))
                {
                    flagsValue |= MonGeneralPermissions.ConnectOrSync;
                    property.Value = new JValue(flagsValue);
                }

                if (!flagsValue.HasFlag(MonGeneralPermissions.Restart))
                {
                    flagsValue |= MonGeneralPermissions.Restart;
                    property.Value = new JValue(flagsValue);
                }
            }

            foreach (var securityUser in Legacy_GetUsers(jobj)
                .Cast<JObject>())
            {
                // Existing salts are kept. Only users lacking the property get one, computed from
                // their Stamp text, which must then be present.
                if (!securityUser.ContainsKey(@"Salt"))
                {
                    var stamp = ((JValue)securityUser.GetValue(@"Stamp")).Value.ToString();
                    var salt = MonStringUtils.GetStringInBetween(stamp, 0, 10);
                    securityUser.Add(@"Salt", salt);
                }
            }

            // тут целочисленные типы данных преобразуем в типы MOS
            Action<JToken> renameIntegerDataType = x =>
            {
                // The rename fires only for a "DT" property inside the "DA" object of an object
                // whose "$type" is exactly "Tag, *"; "DT" found anywhere else is left alone.
                // Example: {"$type":"Tag, *","DA":{"DT":"LONG[]"}} becomes "DINT[]".
                if (!(x is JProperty prop))
                {
                    return;
                }

                if (prop.Name != @"DT")
                {
                    return;
                }

                // prop.Parent is the "DA" value object, and its Parent is the "DA" property
                // itself; that property's Parent is the tag object checked next.
                if (!(prop.Parent?.Parent is JProperty previousProp))
                {
                    return;
                }

                if (previousProp.Name != @"DA")
                {
                    return;
                }

                if (!(previousProp.Parent is JObject obj))
                {
                    return;
                }

                if (!obj.ContainsKey(@"$type"))
                {
                    return;
                }

                if (obj.Property(@"$type").Value.ToString() != @"Tag, *")
                {
                    return;
                }

                // The checks run in sequence on the updated value, but no new name matches a later
                // test, so each value is renamed at most once.
                if (prop.Value.ToString() == @"LONG")
                {
                    prop.Value = new JValue(@"DINT");
                }

                if (prop.Value.ToString() == @"LONG[]")
                {
                    prop.Value = new JValue(@"DINT[]");
                }

                if (prop.Value.ToString() == @"SHORT")
                {
                    prop.Value = new JValue(@"INT");
                }

                if (prop.Value.ToString() == @"SHORT[]")
                {
                    prop.Value = new JValue(@"INT[]");
                }
            };

            // здесь ищем в Tags и в папках целочисленные типы данных
            var tagsProp = jobj.Children<JProperty>()
                .First(x => x.Name == @"Tags");
            // Both "Tags" and "TagGroups" must exist at the root, since First throws otherwise.
            // The child selector snapshots each node's children with ToArray before the walk
            // visits them.
            MonTreeUtils.DepthFirstAction<JToken>(MonTreeTraversalOrder.PreOrder, tagsProp, x => x.Children().ToArray(), renameIntegerDataType);

            var tagGroupsProp = jobj.Children<JProperty>()
                .First(x => x.Name == @"TagGroups");
            MonTreeUtils.DepthFirstAction<JToken>(MonTreeTraversalOrder.PreOrder, tagGroupsProp, x => x.Children().ToArray(), renameIntegerDataType);
        }

        /// <summary>
        /// Version 1.4 step. It grants the admin role all time-series permission bits (-1) if the
        /// key is missing. It then renames every role's OpcUaAccessPermissions to
        /// DataAccessPermissions, keeping the value; GetBaseClientAccess later depends on that new
        /// key.
        /// </summary>
        private void UpdateToVersion1dot4(JObject jobj)
        {
            var adminRole = Legacy_GetAdminRole(jobj);
            if (!adminRole.ContainsKey(@"TimeSeriesPermissions"))
            {
                adminRole.Add(@"TimeSeriesPermissions", -1L);
            }

            foreach (var securityRole in Legacy_GetRoles(jobj)
                .Children<JObject>())
            {
                var value = securityRole.GetValue(@"OpcUaAccessPermissions");

                // Removing before adding keeps a single permissions property per role under the
                // new name.
                securityRole.Remove(@"OpcUaAccessPermissions");
                securityRole.Add(@"DataAccessPermissions", value);
            }
        }

        /// <summary>
        /// Version 1.5 step: the admin role gets all store permission bits (-1) unless the key
        /// already exists. Other roles are not touched.
        /// </summary>
        private void UpdateVersion1dot5(JObject jobj)
        {
            var adminRole = Legacy_GetAdminRole(jobj);
            if (!adminRole.ContainsKey(@"StorePermissions"))
            {
                adminRole.Add(@"StorePermissions", -1L);
            }
        }

        /// <summary>
        /// Version 1.6 step: every object typed "SnmpReq, *" has Timeout renamed to RequestTimeout,
        /// with the same value.
        /// </summary>
        private void UpdateToVersion1dot6(JObject jobj)
        {
            var typeTokenValue = $@"{@"SnmpReq"}, {@"*"}";

            var list = new List<JObject>();
            this.Legacy_FindJsonByTypeToken(jobj, typeTokenValue, list);

            foreach (var jObject in list)
            {
                var token = jObject["Timeout"];
                jObject.Remove("Timeout");
                jObject.Add("RequestTimeout", token);
            }
        }

        /// <summary>
        /// Version 1.8 step: the admin role gets all script permission bits (-1) if it has no
        /// ScriptPermissions key yet.
        /// </summary>
        private void UpdateToVersion1dot8(JObject jobj)
        {
            var adminRole = this.Legacy_GetAdminRole(jobj);

            if (!adminRole.ContainsKey(@"ScriptPermissions"))
            {
                adminRole.Add(@"ScriptPermissions", -1L);
            }
        }

        /// <summary>
        /// Version 1.10 step: the single MonOpcUaManagerSettings object gets default values for any
        /// of eight settings it lacks. Values already present are kept.
        /// </summary>
        private void UpdateToVersion1dot10(JObject jobj)
        {
            // Ищем ноды настроек OPC UA
            var optTypeToken = $@"{"Briretec.Mos.Core.DataModel.MonOpcUaManagerSettings"}, {"Briretec.Mos.Core"}";

            var list = new List<JObject>();
            this.Legacy_FindJsonByTypeToken(jobj, optTypeToken, list);

            // Zero or several settings objects leave no single target for the defaults, so the
            // step throws instead of picking one.
            if (list.Count == 0 || list.Count > 1)
            {
                throw new SomethingWentWrongException(@"Failed to update OPC UA settings to version 1.10");
            }

            var opcuaSettings = list[0]; 

            if (!opcuaSettings.ContainsKey(@"MaxBrowseContinuationPoints"))
            {
                opcuaSettings.Add(@"MaxBrowseContinuationPoints", 10);
            }

            if (!opcuaSettings.ContainsKey(@"MinSubscriptionLifetime"))
            {
                opcuaSettings.Add(@"MinSubscriptionLifetime", 10000);
            }

            if (!opcuaSettings.ContainsKey(@"MaxSubscriptionLifetime"))
            {
                opcuaSettings.Add(@"MaxSubscriptionLifetime", 3600000);
            }

            if (!opcuaSettings.ContainsKey(@"MinPublishingInterval"))
            {
                opcuaSettings.Add(@"MinPublishingInterval", 100);
            }

            if (!opcuaSettings.ContainsKey(@"MaxPublishingInterval"))
            {
                opcuaSettings.Add(@"MaxPublishingInterval", 3600000);
            }

            if (!opcuaSettings.ContainsKey(@"MinSamplingInterval"))
            {
                opcuaSettings.Add(@"MinSamplingInterval", 0);
            }

            if (!opcuaSettings.ContainsKey(@"AutoAddClientCertificate"))
            {
                opcuaSettings.Add(@"AutoAddClientCertificate", true);
            }

            if (!opcuaSettings.ContainsKey(@"ClientCertificateVerificationMode"))
            {
                opcuaSettings.Add(@"ClientCertificateVerificationMode", 3);
            }
        }

        /// <summary>
        /// Version 1.12 step: every role gets six per-area client permission keys. The super-user
        /// role gets all bits (-1) in each key. Any other role starts each area from
        /// GetBaseClientAccess and adds ReadSetting or Execute from its old area flags. Existing
        /// keys are overwritten either way.
        /// </summary>
        private void UpdateToVersion1dot12(JObject jobj)
        {
            var roles = Legacy_GetRoles(jobj);
            foreach (var securityRole in roles.Cast<JObject>())
            {
                var roleId = ((JValue)securityRole[@"ID"]).ToObject<string>();

                if (roleId == MonRole.SuperUserRoleId.Text)
                {
                    if (securityRole.ContainsKey(@"SecurityClientPermissions"))
                    {
                        // Existing keys are overwritten with -1 too, so the super-user role always
                        // ends with every client bit set, whatever its earlier values.
                        securityRole[@"SecurityClientPermissions"] = -1;
                    }
                    else
                    {
                        securityRole.Add(@"SecurityClientPermissions", -1L);
                    }

                    if (securityRole.ContainsKey(@"DeviceClientPermissions"))
                    {
                        securityRole[@"DeviceClientPermissions"] = -1;
                    }
                    else
                    {
                        securityRole.Add(@"DeviceClientPermissions", -1L);
                    }

                    if (securityRole.ContainsKey(@"TagClientPermissions"))
                    {
                        securityRole[@"TagClientPermissions"] = -1;
                    }
                    else
                    {
                        securityRole.Add(@"TagClientPermissions", -1L);
                    }

                    if (securityRole.ContainsKey(@"TimeSeriesClientPermissions"))
                    {
                        securityRole[@"TimeSeriesClientPermissions"] = -1;
                    }
                    else
                    {
                        securityRole.Add(@"TimeSeriesClientPermissions", -1L);
                    }

                    if (securityRole.ContainsKey(@"StoreClientPermissions"))
                    {
                        securityRole[@"StoreClientPermissions"] = -1;
                    }
                    else
                    {
                        securityRole.Add(@"StoreClientPermissions", -1L);
                    }

                    if (securityRole.ContainsKey(@"ScriptClientPermissions"))
                    {
                        securityRole[@"ScriptClientPermissions"] = -1;
                    }
                    else
                    {
                        securityRole.Add(@"ScriptClientPermissions", -1L);
                    }
                }

                else
                {
                    var securityClientAccess = GetBaseClientAccess(securityRole);

                    // A missing old area key casts null to JValue, and the ?. chain falls back to
                    // None, so that area keeps only the base rights.
                    var securityPermissions = ((JValue)securityRole[@"SecurityPermissions"])?.ToObject<MonSecurityPermissions>() ?? MonSecurityPermissions.None;

                    // Static-property access here needs both role and user update rights; one alone is
                    // not enough.
                    if (securityPermissions.HasFlag(MonSecurityPermissions.UpdateRole) && securityPermissions.HasFlag(MonSecurityPermissions.UpdateUser))
                    {
                        securityClientAccess |= MonClientAccessPermissions.ReadSetting;
                    }

                    // Stored as a long, so the flags land in JSON as a plain number.
                    var securityClientJsonValue = new JValue((long)securityClientAccess);
                    if (securityRole.ContainsKey(@"SecurityClientPermissions"))
                    {
                        securityRole[@"SecurityClientPermissions"] = securityClientJsonValue;
                    }
                    else
                    {
                        securityRole.Add(@"SecurityClientPermissions", securityClientJsonValue);
                    }

                    // DEVICE CLIENT OPERATION
                    var deviceClientAccess = this.GetBaseClientAccess(securityRole);
                    // Base rights are recomputed for each area, so bits added for one area never
                    // carry into the next. Example: old Read plus UpdateDevice|RunCommandObsolete
                    // gives the device area ReadValue|Browsing|ReadDiagnostic|ReadSetting|Execute.
                    var devicePermissions = ((JValue)securityRole[@"DevicePermissions"])?.ToObject<MonDevicePermissions>() ?? MonDevicePermissions.None;

                    if (devicePermissions.HasFlag(MonDevicePermissions.UpdateDevice))
                    {
                        deviceClientAccess |= MonClientAccessPermissions.ReadSetting;
                    }

                    if (devicePermissions.HasFlag(MonDevicePermissions.RunCommandObsolete))
                    {
                        deviceClientAccess |= MonClientAccessPermissions.Execute;
                    }

                    var deviceClientJsonValue = new JValue((long)deviceClientAccess);
                    if (securityRole.ContainsKey(@"DeviceClientPermissions"))
                    {
                        securityRole[@"DeviceClientPermissions"] = deviceClientJsonValue;
                    }
                    else
                    {
                        securityRole.Add(@"DeviceClientPermissions", deviceClientJsonValue);
                    }

                    // TAG CLIENT OPERATION
                    var tagClientAccess = this.GetBaseClientAccess(securityRole);
                    var tagPermissions = ((JValue)securityRole[@"TagPermissions"])?.ToObject<MonTagPermissions>() ?? MonTagPermissions.None;

                    if (tagPermissions.HasFlag(MonTagPermissions.UpdateTag))
                    {
                        tagClientAccess |= MonClientAccessPermissions.ReadSetting;
                    }

                    var tagClientJsonValue = new JValue((long)tagClientAccess);
                    if (securityRole.ContainsKey(@"TagClientPermissions"))
                    {
                        securityRole[@"TagClientPermissions"] = tagClientJsonValue;
                    }
                    else
                    {
                        securityRole.Add(@"TagClientPermissions", tagClientJsonValue);
                    }

                    // TIME SERIES CLIENT OPERATION
                    var timeSeriesClientAccess = this.GetBaseClientAccess(securityRole);
                    var timeSeriesPermissions = ((JValue)securityRole[@"TimeSeriesPermissions"])?.ToObject<MonTimeSeriesPermissions>() ?? MonTimeSeriesPermissions.None;

                    if (timeSeriesPermissions.HasFlag(MonTimeSeriesPermissions.UpdateTimeSeries))
                    {
                        timeSeriesClientAccess |= MonClientAccessPermissions.ReadSetting;
                    }

                    var timeSeriesClientJsonValue = new JValue((long)timeSeriesClientAccess);
                    if (securityRole.ContainsKey(@"TimeSeriesClientPermissions"))
                    {
                        securityRole[@"TimeSeriesClientPermissions"] = timeSeriesClientJsonValue;
                    }
                    else
                    {
                        securityRole.Add(@"TimeSeriesClientPermissions", timeSeriesClientJsonValue);
                    }

                    // STORE CLIENT OPERATION
                    var storeClientAccess = this.GetBaseClientAccess(securityRole);
                    var storePermissions = ((JValue)securityRole[@"StorePermissions"])?.ToObject<MonStorePermissions>() ?? MonStorePermissions.None;

                    if (storePermissions.HasFlag(MonStorePermissions.UpdateStore))
                    {
                        storeClientAccess |= MonClientAccessPermissions.ReadSetting;
                    }

                    var storeClientJsonValue = new JValue((long)storeClientAccess);
                    if (securityRole.ContainsKey(@"StoreClientPermissions"))
                    {
                        securityRole[@"StoreClientPermissions"] = storeClientJsonValue;
                    }
                    else
                    {
                        securityRole.Add(@"StoreClientPermissions", storeClientJsonValue);
                    }

                    // SCRIPT CLIENT OPERATION
                    var scriptClientAccess = this.GetBaseClientAccess(securityRole);
                    var scriptPermissions = ((JValue)securityRole[@"ScriptPermissions"])?.ToObject<MonScriptPermissions>() ?? MonScriptPermissions.None;

                    // Static-property access for scripts needs both module and expression update
                    // rights.
                    if (scriptPermissions.HasFlag(MonScriptPermissions.UpdateModule) && scriptPermissions.HasFlag(MonScriptPermissions.UpdateExpression))
                    {
                        scriptClientAccess |= MonClientAccessPermissions.ReadSetting;
                    }

                    // The old ExecuteExpressionObsolete flag adds Execute for scripts on top of
                    // the base rights, where the old Browsing flag may already have set it.
                    if (scriptPermissions.HasFlag(MonScriptPermissions.ExecuteExpressionObsolete))
                    {
                        scriptClientAccess |= MonClientAccessPermissions.Execute;
                    }

                    var scriptClientJsonValue = new JValue((long)scriptClientAccess);
                    if (securityRole.ContainsKey(@"ScriptClientPermissions"))
                    {
                        securityRole[@"ScriptClientPermissions"] = scriptClientJsonValue;
                    }
                    else
                    {
                        securityRole.Add(@"ScriptClientPermissions", scriptClientJsonValue);
                    }
                }
            }
        }

        /// <summary>
        /// Revision 131 step for files at 1.13 or older. It does nothing once the file reaches
        /// revision 131. Otherwise it sets "mxqusz" to 0 on every "iec104, *" object, then sets
        /// "cmwttime" to 15000 after the "iec104s, *" search, creating the properties when absent.
        /// </summary>
        private void UpdateToVersion1dot13Revision131(JObject root, int actualRevision)
        {
            if (actualRevision >= REVISION_131)
            {
                return;
            }

            const string iec104Suffix = "iec104, *";
            
            var iec104Nodes = new List<JObject>();
            this.Legacy_FindJsonByTypeToken(root, iec104Suffix, iec104Nodes);

            foreach (var node in iec104Nodes)
            {
                SetOrCreateProperty(node,@"mxqusz", 0);
            }

            const string iec104sSuffix = "iec104s, *";

            this.Legacy_FindJsonByTypeToken(root, iec104sSuffix, iec104Nodes);

            foreach (var node in iec104Nodes)
            {
                SetOrCreateProperty(node,@"cmwttime", 15000);
            }
        }

        /// <summary>
        /// Walks the "section" array of a security section through MonJsonDataComposer.YieldSlots,
        /// looking for an object typed as MonUser (per MonJsonTypeBinder) whose "ID" is "admin".
        /// Returns null when there is no section array or no match; it throws only for a null
        /// argument.
        /// </summary>
        public static JObject GetAdminUser(JObject firstSecuritySection)
        {
            if (firstSecuritySection == null)
            {
                throw new ArgumentNullException(nameof(firstSecuritySection));
            }

            var signal = new MonYieldSignal();

            if (firstSecuritySection.TryGetValue(@"section", out var sectionToken))
            {
                if (sectionToken is JArray items)
                {
                    foreach (var jToken in MonJsonDataComposer.YieldSlots(items, signal))
                    {
                        var usersObj = (JObject) jToken;

                        MonJsonTypeBinder.Instance.BindToName(
                            typeof(MonUser),
                            out var userAssemblyName,
                            out var userTypeName);
                        var userTypeValue = usersObj[@"$type"].Value<string>();
                        var userTypeNameFull = $@"{userTypeName}, {userAssemblyName}";

                        if (userTypeValue == userTypeNameFull)
                        {
                            if (usersObj[@"ID"].Value<string>() == @"admin")
                            {
                                signal.Break = true;
                                return usersObj;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the Defaults sections from the working directory's store, walks their slots and
        /// returns the first object whose "$type" equals the binder's name for type. Unlike
        /// GetAdminUser, it throws InvalidOperationException when nothing matches.
        /// </summary>
        public static JObject GetManagerByType(string workingDirectory, Type type)
        {
            var signal = new MonYieldSignal();

            // The loaded sections become a JObject keyed by buffer type name, and the Defaults
            // entry is cast to an array, so it must be one.
            var treeElement = MonJsonUtils.ToJContainer<JObject>(MonSQLiteMiddleware.LoadSections(workingDirectory, MonBufferType.Defaults));

            foreach (var jToken in MonJsonDataComposer.YieldSectionSlots((JArray)treeElement[MonBufferType.Defaults.ToString()], signal))
            {
                var managerObj = (JObject) jToken;

                MonJsonTypeBinder.Instance.BindToName(type, out var assemblyName, out var typeName);
                var storedTypeName = managerObj[@"$type"].Value<string>();
                var expectedTypeName = $@"{typeName}, {assemblyName}";

                if (storedTypeName == expectedTypeName)
                {
                    signal.Break = true;
                    return managerObj;
                }
            }

            throw new InvalidOperationException(@"Manager (" + type.FullName + @") not found");
        }

        public static string GetLastVersionAsComments()
        {
            // ToString(2) keeps only major and minor, giving "2.0".
            return string.Format(COMMENTS_FORMAT, LastVersion.ToString(2));
        }

        /// <summary>
        /// Only objects whose type is either a wildcard-assembly name ending in '*' or a full
        /// "Briretec..." name and that already have a Stamp get a new one.
        /// </summary>
        private void UpdateToVersion2dot0StampUtil(JObject subject, JToken typeToken, MonSerialProcessingArgs args)
        {
            var typeString = typeToken.Value<string>();
            if (typeString.EndsWith('*') ||
                typeString.StartsWith(@"Briretec"))
            {
                if (this.GetPropertyOrNothing(subject, @"Stamp", out string stamp))
                {
                    MonObjectStamp objectStamp;

                    // The stamp serial is chosen in this order. An ID listed in
                    // PredefinedSerialNumbers keeps its fixed serial. The admin user role, matched
                    // by reference, gets the serial stored under the super-user id joined with the
                    // super-user role id. Every other object takes the next counter value, so the
                    // first two ordinary stamped objects in walk order get serials 1 and 2.
                    if (this.GetPropertyOrNothing(subject, @"ID", out string idValue)
                        && MonObjectStamp.PredefinedSerialNumbers.TryGetByFirst(idValue, out var serialNumber))
                    {
                        objectStamp = new MonObjectStamp(args.ServerUuid, serialNumber);
                    }
                    else if (subject == args.AdminUserRole)
                    {
                        serialNumber = MonObjectStamp.PredefinedSerialNumbers.GetByFirst(
                            MonUser.SuperUserId.Text + MonRole.SuperUserRoleId.Text);
                        objectStamp = new MonObjectStamp(args.ServerUuid, serialNumber);
                    }
                    else
                    {
                        args.ActualSerialNumber++;
                        objectStamp = new MonObjectStamp(args.ServerUuid, args.ActualSerialNumber);
                    }

                    // The old stamp text serves only as a presence check; it is replaced by the
                    // new stamp's Base64 form.
                    subject["Stamp"] = objectStamp.ToBase64();
                }
            }
        }

        /// <summary>
        /// Copies ItemsPerRequest into both "cpr" and "cpw" on objects whose "$type" resolves to an
        /// IMonCapacityDevice. For example, ItemsPerRequest 50 gives cpr 50 and cpw 50, and
        /// ItemsPerRequest itself stays.
        /// </summary>
        private void UpdateToVersion2dot0AppendWriteCountUtil(JObject subject, JToken typeToken, MonSerialProcessingArgs args)
        {
            if (!this.IsAssignableBriretecType<IMonCapacityDevice>(typeToken))
            {
                return;
            }

            if (!this.GetPropertyOrNothing(subject, @"ItemsPerRequest", out int read))
            {
                return;
            }

            subject[@"cpr"] = read;
            subject[@"cpw"] = read;
        }

        /// <summary>
        /// Version 2.0 step: restamps objects, adds capacity device counts, turns the OPC UA
        /// certificate fields into a ServerCertificate object, and adds default ServerSettings when
        /// missing. Legacy_GetAdminUserRole runs first and throws if the admin user role is absent,
        /// before any edit is made.
        /// </summary>
        private void UpdateToVersion2dot0(JObject json, Guid uuid)
        {
            var args = new MonSerialProcessingArgs
            {
                ActualSerialNumber = 0,
                AdminUserRole = this.Legacy_GetAdminUserRole(json),
                ServerUuid = uuid
            };

            // Serials are handed out in visit order, so the stamping pass's pre-order walk decides
            // which object gets which number. The second pass reuses args but never touches the
            // counter.
            this.RecursiveObjectProcessing(json, args, this.UpdateToVersion2dot0StampUtil);
            this.RecursiveObjectProcessing(json, args, this.UpdateToVersion2dot0AppendWriteCountUtil);

            // OpcUaManagerSettings is expected as a direct child of the root object.
            var opcUaSettings = (JObject)json[@"OpcUaManagerSettings"];

            var propCert = opcUaSettings[@"PrivateServerCertificate"];
            // A missing or JSON-null private certificate becomes an explicit null
            // ServerCertificate. JObject.Add throws if ServerCertificate already exists.
            if (propCert == null || propCert.Type == JTokenType.Null)
            {
                opcUaSettings.Add(@"ServerCertificate", JValue.CreateNull());
            }
            else
            {
                var propPass = opcUaSettings[@"CertificatePassword"];
                string password;
                // A JSON-null password becomes an empty string; otherwise the stored text goes
                // through CryptoUtils.XorEncryptDecrypt before it is put in the bundle.
                if (propPass.Type == JTokenType.Null)
                {
                    password = string.Empty;
                }
                else
                {
                    password = CryptoUtils.XorEncryptDecrypt(propPass.Value<string>(), @"XOR_KEY_PLACEHOLDER");
                }

                // The certificate bytes are taken from the "$value" of the typed byte array
                // Json.NET wrote, and rewrapped unchanged under a byte array "$type" as the
                // bundle's RawData.
                var rawData = propCert[@"$value"].Value<string>();

                var rawDataObj = new JObject
                {
                    [@"$type"] = @"System.Byte[], System.Private.CoreLib",
                    [@"$value"] = rawData
                };

                var newObj = new JObject
                {
                    [@"$type"] = @"x509bundle, *",
                    [@"Flags"] = 4,
                    [@"Password"] = password,
                    [@"RawData"] = rawDataObj
                };
                opcUaSettings.Add(@"ServerCertificate", newObj);
            }

            // An existing ServerSettings object is left as it is.
            if (!json.ContainsKey(@"ServerSettings"))
            {
                var serverSettings = new JObject
                {
                    [@"$type"] = @"Briretec.Mos.Core.DataModel.MonServerManagerSettings, Briretec.Mos.Core",
                    [@"WebApiAccess"] = 0
                };

                json.Add(@"ServerSettings", serverSettings);
            }
        }

        /// <summary>
        /// Resolves a "$type" string to a CLR type; wildcard names go through the binder, full
        /// Briretec names through Type.GetType, and any other name is treated as not assignable.
        /// </summary>
        private bool IsAssignableBriretecType<T>(JToken typeToken) where T : IMonTrackingObject
        {
            if (typeToken == null)
            {
                throw new ArgumentNullException(nameof(typeToken));
            }
            var typeName = typeToken.Value<string>();

            if (typeName == null)
            {
                throw new ArgumentException(@"Can't get full name of type", nameof(typeToken));
            }


            Type objType = null;
            // Example: "X, *" is split at the first comma into "X" and the assembly part, which
            // the binder resolves. A name that cannot be split throws ArgumentException.
            if (typeName.EndsWith('*'))
            {
                if (MonStringUtils.SplitByFirst(typeName, ',', true, out var nameParts))
                {
                    var typeNameOnly = nameParts.Item1.ToString();
                    var assemblyNamePart = nameParts.Item2.ToString();
                    objType = MonJsonTypeBinder.Instance.BindToType(assemblyNamePart, typeNameOnly);
                }
                else
                {
                    throw new ArgumentException(@"Can't get the type and name of the assembly");
                }
            }
            else if (typeName.StartsWith(@"Briretec"))
            {
                // Type.GetType returns null when the type cannot be loaded, which then counts as
                // not assignable.
                objType = Type.GetType(typeName);
            }

            return objType != null && typeof(T).IsAssignableFrom(objType);
        }

        /// <summary>
        /// Reads the stored document from stream, migrates it in place, and returns its original
        /// version, whether any update was needed, and the migrated root. Disposing the
        /// StreamReader also closes the caller's stream. Versions above LastVersion throw
        /// NotSupportedException before any step runs.
        /// </summary>
        public MonMigrationResult UpdateJsonOrNothing (Guid uuid, Stream stream)
        {
            JValue propComment;
            JObject root;

            {
                var hasCommentsBeenFound = true;
                var hasComments = false;

                using (var sr = new StreamReader(stream))
                {
                    using (var reader = new JsonTextReader(sr))
                    {
                        // Only the first token is examined, because the flag drops after one Read;
                        // a version comment is recognised only when it is the very first token.
                        while (hasCommentsBeenFound && reader.Read())
                        {
                            if (reader.TokenType == JsonToken.Comment)
                            {
                                hasComments = true;
                            }

                            hasCommentsBeenFound = false;
                        }
                        
                        if (hasComments)
                        {
                            // With CommentHandling.Load, the current comment token becomes a
                            // JValue. The following ReadFrom with Ignore then moves past the
                            // comment to the root object; without a comment, it starts from the
                            // object token already read.
                            propComment = JToken.ReadFrom(reader, new JsonLoadSettings
                            {
                                CommentHandling = CommentHandling.Load
                            }) as JValue;
                        }
                        else
                        {
                            propComment = null;
                        }

                        root = (JObject) JToken.ReadFrom(reader, new JsonLoadSettings
                        {
                            CommentHandling = CommentHandling.Ignore
                        });
                    }
                }
            }

            // A file without a version comment counts as 1.1 and therefore runs every step.
            var actualVersion = ParseVersionFromJsonComments(propComment);

            if (actualVersion > LastVersion)
            {
                throw new NotSupportedException(
                    $@"Configuration version is not supported. Please use config file version {LastVersion.ToString(2)} or early");
            }

            var actualRevision = this.GetJsonDataRevision(root);

            // Example: a 2.0 file at revision 0 needs an update only for the revision, while a
            // 1.13 file at revision 131 still needs the 2.0 step.
            var updateNeeded = actualVersion < LastVersion || actualRevision < LAST_REVISION;

            if (updateNeeded)
            {
                // The stage is set once, and only when something will change.
                _reporter?.SetCurrentStage(MonProgressReportStage.DATAFILE_MIGRATION);
            }
            
            // The gates are cumulative and run in ascending order, each step building on the
            // earlier ones. For example, a 1.5 file runs the 1.6, 1.8, 1.10, 1.12, revision 131
            // and 2.0 steps.
            if (actualVersion <= Version1dot2)
            {
                this.UpdateToVersion1dot3(root);
            }

            if (actualVersion <= Version1dot3)
            {
                this.UpdateToVersion1dot4(root);
            }

            if (actualVersion <= Version1dot4)
            {
                this.UpdateVersion1dot5(root);
            }

            if (actualVersion <= Version1dot5)
            {
                this.UpdateToVersion1dot6(root);
            }

            if (actualVersion <= Version1dot7)
            {
                this.UpdateToVersion1dot8(root);
            }

            if (actualVersion <= Version1dot9)
            {
                this.UpdateToVersion1dot10(root);
            }

            if (actualVersion <= Version1dot11)
            {
                this.UpdateToVersion1dot12(root);
            }

            // This step runs before the 2.0 step and checks the revision itself, so a 1.13 file
            // already at revision 131 skips it.
            if (actualVersion <= Version1dot13)
            {
                this.UpdateToVersion1dot13Revision131(root, actualRevision);
            }

            if (actualVersion <= Version1dot13)
            {
                this.UpdateToVersion2dot0(root, uuid);
            }

            // Written after all steps, so the revision checks above see the file's original value.
            // For example, revision 120 becomes 131.
            if (actualRevision < LAST_REVISION)
            {
                SetOrCreateProperty(root, @"revision", LAST_REVISION);
            }

            // Returns the version read from the file, not LastVersion, so callers can tell what
            // the file was before migration.
            return new MonMigrationResult(actualVersion, updateNeeded, root);
        }

        /// <summary>
        /// Converts value with JToken.FromObject, then overwrites an existing property or appends a
        /// new one at the end of the object.
        /// </summary>
        private void SetOrCreateProperty(JObject @object, string propertyName, object value)
        {
            var valueToken = JToken.FromObject(value);
            if (@object.ContainsKey(propertyName))
            {
                @object[propertyName] = valueToken;
            }
            else
            {
                @object.Add(
                    propertyName,
                    valueToken);
            }
        }
    }
}
