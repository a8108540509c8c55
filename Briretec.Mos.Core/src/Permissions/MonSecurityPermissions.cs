/*
 * A long flags enum of security-area rights: create, update and delete for roles (2, 4, 8) and for
 * users (16, 32, 64). Bit 0 is not used and None is 0.
 */
using System;
using System.ComponentModel;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Core.Permissions {
    [TypeConverter(typeof(TypeConverters.EnumDescriptionTypeConverter)), Flags]
    public enum MonSecurityPermissions : long {
        [MonDisplayName(Name = "None")]
        None = 0,

        // Roles

        [MonDisplayName(Name = "Create Role")]
        CreateRole = 1 << 1,

        [MonDisplayName(Name = "Update Role")]
        UpdateRole = 1 << 2,

        [MonDisplayName(Name = "Delete Role")]
        DeleteRole = 1 << 3,

        // Users

        [MonDisplayName(Name = "Create User")]
        CreateUser = 1 << 4,

        [MonDisplayName(Name = "Update User")]
        UpdateUser = 1 << 5,

        [MonDisplayName(Name = "Delete User")]
        DeleteUser = 1 << 6,

        /// <summary>
        /// ~0 widens to the long -1, so All also sets bits that no member names.
        /// </summary>
        [MonDisplayName(Name = "All")]
        All = ~0
    }
}
