using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Security.Runtime
{
    /// <summary>
    ///     Mos user in runtime.
    /// </summary>
    public sealed class MonRuntimeUser : MonRuntimeObject<MonUser, MonUserPrototype, MonRuntimeInfo>, IMonRuntimeOpcUaOrganize
    {
        /// <summary>
        /// Both values are copied from the creator on each snapshot update. IsValidPassword
        /// compares against them.
        /// </summary>
        private string _passwordHash;
        private string _salt;

        /// <summary>
        ///     The first index from we have to get salt.
        /// </summary>
        internal const int LEGACY_SALT_START_INDEX = 0;

        /// <summary>
        ///     The last index to which we have to get salt (inclusive).
        /// </summary>
        internal const int LEGACY_SALT_END_INDEX = 10;

        /// <summary>
        ///     The old length of salt.
        /// </summary>
        private const int LEGACY_SALT_LENGTH = LEGACY_SALT_END_INDEX - LEGACY_SALT_START_INDEX + 1;

        private readonly MonRuntimeSimpleDesignProperty _isEnabled;
        private readonly MonRuntimePasswordProperty _password;

        /// <summary>
        ///     Creates an instance of <see cref="MonRuntimeUser" /> instance that accesses the specified
        ///     target.
        /// </summary>
        /// <param name="user">The target user.</param>
        public MonRuntimeUser([NotNull] MonUser user) : base(user)
        {
            // IsEnabled is exposed as a projection of the design property on MonUser, and its
            // value is pushed in UpdateSnapshotCore.
            _isEnabled = MonMosUtils.CreateDesignPropertyProjection(this,
                MonLambdaUtils.GetPropertyInfo<MonUser>(user, x => x.IsEnabled));
            _password = new MonRuntimePasswordProperty(this);
        }

        /// <summary>
        ///     Fills <see cref="MonRuntimeUser" /> properties.
        /// </summary>
        /// <param name="properties">The target properties.</param>
        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // This decision is made each time properties are filled, based on whether the creator
            // is the superuser at that moment.
            base.FillProperties(properties);

            // The IsEnabled property is effectively readonly when this object is Admin.
            if (!IsAdmin)
            {
                // The superuser never gets this property, in line with MonUserEnableValidator
                // refusing to disable it.
                properties.Add(_isEnabled);
            }

            properties.Add(_password);
        }

        /// <summary>
        ///     Called when starting <see cref="MonRuntimeUser" /> instance.
        /// </summary>
        protected override void RunCore(bool isStarting)
        {
        }

        /// <summary>
        ///     Called when stopping <see cref="MonRuntimeUser" /> instance.
        /// </summary>
        protected override void DeadCore(bool isStopping)
        {
        }

        /// <summary>
        ///     Updates snapshot of <see cref="MonRuntimeUser" />.
        /// </summary>
        /// <param name="creator"></param>
        /// <param name="curPrototype">The current prototype.</param>
        /// <param name="prevPrototype">The previous prototype.</param>
        protected override void UpdateSnapshotCore(MonUser creator, MonUserPrototype prevPrototype, MonUserPrototype curPrototype)
        {
            // The base update runs first, and then the user-specific values are refreshed from the
            // same creator and prototype.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // The hash and salt come from the creator, not from the prototype. The prototype
            // carries only the plain Password, which feeds the runtime property below.
            _passwordHash = creator.PasswordHash;
            _salt = creator.Salt;

            _isEnabled.UpdateValue(curPrototype.IsEnabled);
            _password.UpdateValue(curPrototype.Password);
        }

        /// <summary>
        ///     Gets the category.
        /// </summary>
        public sealed override MonClientAccessCategory Category
        {
            // User nodes are always classed as Security, so client access to them is decided by
            // SecurityClientPermissions.
            get { return MonClientAccessCategory.Security; }
        }

        /// <summary>
        ///     Gets password hash according to the legacy algorithm (the hash without its trailing padding character).
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="salt">The salt.</param>
        internal static string GetPasswordHashLegacy(string password, string salt)
        {
            // The salt is appended after the password. This order must match how the stored hash
            // was produced, or every comparison fails.
            var passwordHash = CryptoUtils.GetSha1HashAsBase64(password + salt);

            // The last character is dropped whatever it is. A Base64 SHA-1 digest of 20 bytes is
            // 28 characters ending in one '=', so the legacy form is 27 characters.
            return passwordHash.Substring(0, passwordHash.Length - "=".Length);
        }

        /// <summary>
        ///     Gets password hash.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="salt">The salt.</param>
        internal static string GetPasswordHash(string password, string salt)
        {
            // Keeps the full Base64 string with its padding, for example 28 characters for a SHA-1
            // digest.
            return CryptoUtils.GetSha1HashAsBase64(password + salt);
        }

        /// <summary>
        ///     Determines whether <paramref name="password" /> is valid for this user.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns>Value indicated whether <paramref name="password" /> is valid for this user.</returns>
        public bool IsValidPassword([NotNull] string password)
        {
            string passwordHash;

            // The salt length alone selects the algorithm. The legacy span 0..10 inclusive gives
            // 11 characters, and any other length uses the full hash. _salt is null until a
            // snapshot update has run.
            if (_salt.Length == LEGACY_SALT_LENGTH)
            {
                // v2014 + v6 and lower.
                passwordHash = GetPasswordHashLegacy(password, _salt);
            }
            else
            {
                // v7+
                passwordHash = GetPasswordHash(password, _salt);
            }

            // This is an exact, case-sensitive string match. A hash stored with padding only
            // matches the non-legacy path, and one stored without padding only matches the legacy
            // path.
            return passwordHash == _passwordHash;
        }

        /// <summary>
        ///     Gets all roles.
        /// </summary>
        public IEnumerable<MonRuntimeUserRole> Roles
        {
            get
            {
                MonRuntimeUserRole[] roles;
                // Each get reads the child nodes anew, so every permission check below works on
                // the roles present at call time.
                CopyChildNodes(out roles);
                return roles;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has permissions too access.
        /// </summary>
        /// <param name="permissions">The target access type.</param>
        /// <returns>true if this mos user has permissions to access; otherwise, false.</returns>
        public bool HasAccessTo(Enum permissions)
        {
            // If 'Is Enabled' property will be 'false' then we will always return 'false' for any access rights.
            if (!IsEnabled)
            {
                return false;
            }

            // Dispatch goes by the runtime enum type, and each family is checked against its
            // matching role field. A null value matches no branch and ends in the
            // ArgumentException below, but only for an enabled user.
            if (permissions is MonGeneralPermissions )
            {
                var generalPermissions = (MonGeneralPermissions) permissions;
                return HasAccessToInternal(generalPermissions);
            }

            if ( permissions is MonSecurityPermissions)
            {
                var securityPermissions = (MonSecurityPermissions) permissions;
                return HasAccessToInternal(securityPermissions);
            }

            if (permissions is MonDevicePermissions  )
            {
                var devicePermissions = (MonDevicePermissions) permissions;
                return HasAccessToInternal(devicePermissions);
            }

            if ( permissions is MonTagPermissions)
            {
                var tagPermissions = (MonTagPermissions) permissions;
                return HasAccessToInternal(tagPermissions);
            }

            if (permissions is MonOpcUaPermissions)
            {
                var uaPermissions = (MonOpcUaPermissions) permissions;
                return HasAccessToInternal(uaPermissions);
            }

            if ( permissions is MonTimeSeriesPermissions )
            {
                var timeSeriesPermissions = (MonTimeSeriesPermissions) permissions;
                return HasAccessToInternal(timeSeriesPermissions);
            }

            if ( permissions is MonStorePermissions )
            {
                var storePermissions = (MonStorePermissions) permissions;
                return HasAccessToInternal(storePermissions);
            }

            if ( permissions is MonScriptPermissions )
            {
                var scriptPermissions = (MonScriptPermissions) permissions;
                return HasAccessToInternal(scriptPermissions);
            }

            // An unsupported enum type throws rather than returning false, so new permission
            // families need a branch here and a matching HasAccessToInternal.
            throw new ArgumentException(string.Format(Resources.Common_Error_IsNotSupported, permissions), "permissions");
        }

        /// <summary>
        /// HasFlag needs all requested bits in a single role. A request for A|B is refused when one
        /// role has only A and another has only B. With no roles the result is false.
        /// </summary>
        private bool HasAccessToInternal(MonGeneralPermissions generalPermissions)
        {
            return Roles.Any(x =>
                {
                    MonRolePrototype prototype;
                    // The role's current known state is read on every call. The result is assumed
                    // to be non-null.
                    x.Role.GetKnownState(MonRuntimeStateType.Current, out prototype);

                    // A requested value of zero passes HasFlag for any role, so it grants access
                    // whenever at least one role exists.
                    return prototype.GeneralPermissions.HasFlag(generalPermissions);
                });
        }

        private bool HasAccessToInternal(MonSecurityPermissions securityPermissions)
        {
            return Roles.Any(x =>
                {
                    MonRolePrototype prototype;
                    x.Role.GetKnownState(MonRuntimeStateType.Current, out prototype);

                    return prototype.SecurityPermissions.HasFlag(securityPermissions);
                });
        }

        private bool HasAccessToInternal(MonDevicePermissions devicePermissions)
        {
            return Roles.Any(x =>
                {
                    MonRolePrototype prototype;
                    x.Role.GetKnownState(MonRuntimeStateType.Current, out prototype);

                    return prototype.DevicePermissions.HasFlag(devicePermissions);
                });
        }

        private bool HasAccessToInternal(MonTagPermissions tagPermissions)
        {
            return Roles.Any(x =>
                {
                    MonRolePrototype prototype;
                    x.Role.GetKnownState(MonRuntimeStateType.Current, out prototype);

                    return prototype.TagPermissions.HasFlag(tagPermissions);
                });
        }

        private bool HasAccessToInternal(MonOpcUaPermissions uaPermissions)
        {
            return Roles.Any(x =>
                {
                    MonRolePrototype prototype;
                    x.Role.GetKnownState(MonRuntimeStateType.Current, out prototype);

                    return prototype.OpcUaPermissions.HasFlag(uaPermissions);
                });
        }

        private bool HasAccessToInternal(MonTimeSeriesPermissions timeSeriesPermissions)
        {
            return Roles.Any(x =>
                {
                    MonRolePrototype prototype;
                    x.Role.GetKnownState(MonRuntimeStateType.Current, out prototype);

                    return prototype.TimeSeriesPermissions.HasFlag(timeSeriesPermissions);
                });
        }

        private bool HasAccessToInternal(MonStorePermissions storePermissions)
        {
            return Roles.Any(x =>
                {
                    MonRolePrototype prototype;
                    x.Role.GetKnownState(MonRuntimeStateType.Current, out prototype);

                    return prototype.StorePermissions.HasFlag(storePermissions);
                });
        }

        private bool HasAccessToInternal(MonScriptPermissions scriptPermissions)
        {
            return Roles.Any(x =>
            {
                MonRolePrototype prototype;
                x.Role.GetKnownState(MonRuntimeStateType.Current, out prototype);

                return prototype.ScriptPermissions.HasFlag(scriptPermissions);
            });
        }

        /// <summary>
        /// Gets client access permissions based on category.
        /// </summary>
        /// <param name="role">The role.</param>
        /// <param name="category">The category.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">category - null</exception>
        public static MonClientAccessPermissions GetClientAccessByCategory(IMonCommonRole role, MonClientAccessCategory category)
        {
            // Maps each category to the matching client permission field of the role.
            switch (category)
            {
                case MonClientAccessCategory.Security:
                    return role.SecurityClientPermissions;
                case MonClientAccessCategory.Devices:
                    return role.DeviceClientPermissions;
                case MonClientAccessCategory.Tags:
                    return role.TagClientPermissions;
                case MonClientAccessCategory.TimeSeries:
                    return role.TimeSeriesClientPermissions;
                case MonClientAccessCategory.Stores:
                    return role.StoreClientPermissions;
                case MonClientAccessCategory.Scripts:
                    return role.ScriptClientPermissions;
                case MonClientAccessCategory.Other:
                    // The Other category never grants anything. Only a request of None can pass
                    // HasFlag against it.
                    return MonClientAccessPermissions.None;

                default:
                    // An unknown category throws here. Inside HasClientAccess this happens within
                    // Any, so the exception reaches the caller instead of a false result.
                    throw new ArgumentOutOfRangeException("category", category, null);
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has client access permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <param name="clientAccess">The client access permissions.</param>
        /// <returns>true if this mos user has client access permissions for the specified category; otherwise, false.</returns>
        public bool HasClientAccess(MonClientAccessCategory category, MonClientAccessPermissions clientAccess)
        {
            // If 'Is Enabled' property will be 'false' then we will always return 'false' for any access rights.
            if (!IsEnabled)
            {
                return false;
            }

            return Roles.Any(
                x =>
                    {
                        MonRolePrototype prototype;
                        x.Role.GetKnownState(MonRuntimeStateType.Current, out prototype);

                        var clientPermission = GetClientAccessByCategory(prototype, category);
                        // As with HasAccessTo, all requested client bits must come from one role,
                        // and a user with no roles is refused.
                        return clientPermission.HasFlag(clientAccess);
                    });
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has ReadValue client permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <returns>true if this mos user has ReadValue client permissions for the specified category; otherwise, false.</returns>
        public bool HasReadValueAccess(MonClientAccessCategory category)
        {
            return HasClientAccess(category, MonClientAccessPermissions.ReadValue);
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has WriteValue client permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <returns>true if this mos user has WriteValue client permissions for the specified category; otherwise, false.</returns>
        public bool HasWriteValueAccess(MonClientAccessCategory category)
        {
            return HasClientAccess(category, MonClientAccessPermissions.WriteValue);
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has ReadSetting client permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <returns>true if this mos user has ReadSetting client permissions for the specified category; otherwise, false.</returns>
        public bool HasReadDesignAccess(MonClientAccessCategory category)
        {
            return HasClientAccess(category, MonClientAccessPermissions.ReadSetting);
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has WriteSetting client permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <returns>true if this mos user has WriteSetting client permissions for the specified category; otherwise, false.</returns>
        public bool HasWriteDesignAccess(MonClientAccessCategory category)
        {
            return HasClientAccess(category, MonClientAccessPermissions.WriteSetting);
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has ReadDiagnostic client permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <returns>true if this mos user has ReadDiagnostic client permissions for the specified category; otherwise, false.</returns>
        public bool HasReadDiagnosticAccess(MonClientAccessCategory category)
        {
            return HasClientAccess(category, MonClientAccessPermissions.ReadDiagnostic);
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has WriteDiagnostic client permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <returns>true if this mos user has WriteDiagnostic client permissions for the specified category; otherwise, false.</returns>
        public bool HasWriteDiagnosticAccess(MonClientAccessCategory category)
        {
            return HasClientAccess(category, MonClientAccessPermissions.WriteDiagnostic);
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has Execute client permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <returns>true if this mos user has Execute client permissions for the specified category; otherwise, false.</returns>
        public bool HasExecuteAccess(MonClientAccessCategory category)
        {
            return HasClientAccess(category, MonClientAccessPermissions.Execute);
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has Browsing client permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <returns>true if this mos user has Browsing client permissions for the specified category; otherwise, false.</returns>
        public bool HasBrowseValueAccess(MonClientAccessCategory category)
        {
            return HasClientAccess(category, MonClientAccessPermissions.Browsing);
        }

        /// <summary>
        ///     Gets a value indicating whether this mos user has ReadHistory client permissions for the specified category.
        /// </summary>
        /// <param name="category">The client access category.</param>
        /// <returns>true if this mos user has ReadHistory client permissions for the specified category; otherwise, false.</returns>
        public bool HasHistoryReadAccess(MonClientAccessCategory category)
        {
            return HasClientAccess(category, MonClientAccessPermissions.ReadHistory);
        }

        /// <summary>
        ///     Gets the user name.
        /// </summary>
        public string UserName
        {
            get
            {
                MonUserPrototype prototype;
                GetKnownState(MonRuntimeStateType.Current, out prototype);
                // The user name is the text of the current prototype's original id. It is read
                // fresh on every access.
                return prototype.OriginalId.Text;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this user account is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                MonUserPrototype prototype;
                GetKnownState(MonRuntimeStateType.Current, out prototype);
                // This reads the current prototype, not the _isEnabled runtime property, so the
                // access checks follow the prototype state.
                return prototype.IsEnabled;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this user account has full permissions.
        /// </summary>
        public bool IsAdmin
        {
            // Based only on the creator being the superuser. Roles marked as admin do not count
            // here; HasAdminRole covers them.
            get { return MonUser.IsSuperUser(this.KnownCreator); }
        }

        /// <summary>
        /// Gets a value indicating whether this object has at least one role with IsAdmin property set to true.
        /// </summary>
        public bool HasAdminRole
        {
            get
            {
                if (this.IsAdmin)
                    return true;

                // The null check and the comparison with true turn a missing roles list into false
                // instead of an exception.
                return Roles?.Any(x => x.Role.IsAdmin) == true;
            }
        }

        /// <summary>
        ///     Gets the OPC UA organize type.
        /// </summary>
        public MonOpcUaOrganizeType OrganizeType
        {
            get { return MonOpcUaOrganizeType.Structure; }
        }
    }
}
