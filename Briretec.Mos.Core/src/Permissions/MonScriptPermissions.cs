/*
 * Declares script-area rights as a long flags enum, with create, update and delete bits for
 * modules and for expressions plus a group-action bit, so rights combine with bitwise OR. Bit 6
 * stays held by the obsolete execute member.
 */
using System;
using System.ComponentModel;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Core.Permissions {
    [TypeConverter(typeof(TypeConverters.EnumDescriptionTypeConverter)), Flags]
    public enum MonScriptPermissions : long {
        None = 0,

        [MonDisplayName(Name = "Create Module")]
        CreateModule = 1 << 0,

        [MonDisplayName(Name = "Update Module")]
        UpdateModule = 1 << 1,

        [MonDisplayName(Name = "Delete Module")]
        DeleteModule = 1 << 2,

        [MonDisplayName(Name = "Create Expression")]
        // 8
        CreateExpression = 1 << 3,

        [MonDisplayName(Name = "Update Expression")]
        UpdateExpression = 1 << 4,

        [MonDisplayName(Name = "Delete Expression")]
        // 32
        DeleteExpression = 1 << 5,

        [MonDisplayName(Name = "Execute Expression")]
        // 64
        [Obsolete("Deprecated. Use MonClientAccessPermissions instead")]
        ExecuteExpressionObsolete = 1 << 6,

        [MonDisplayName(Name = "Group Action")]
        // 128
        GroupAction = 1 << 7,

        /// <summary>
        /// All is ~0, the int -1 widened to the long -1, so all 64 bits are set, named or not; All
        /// &amp; GroupAction gives 128.
        /// </summary>
        [MonDisplayName(Name = "All")]
        All = ~0
    }
}
