/*
 * A long flags enum with create, update and delete store bits (1, 2, 4); All is ~0 widened to the
 * long -1, so it carries every bit.
 */
using System;
using System.ComponentModel;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Core.Permissions {
    [TypeConverter(typeof(TypeConverters.EnumDescriptionTypeConverter)), Flags]
    public enum MonStorePermissions : long {
        None = 0,

        [MonDisplayName(Name = "Create Store")]
        CreateStore = 1 << 0,

        [MonDisplayName(Name = "Update Store")]
        UpdateStore = 1 << 1,

        [MonDisplayName(Name = "Delete Store")]
        DeleteStore = 1 << 2,

        [MonDisplayName(Name = "All")]
        All = ~0
    }
}
