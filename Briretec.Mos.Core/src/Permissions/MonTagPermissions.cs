/*
 * A long flags enum of tag rights on bits 3, 7, 8 and 9 only. These are the same positions
 * MonTimeSeriesPermissions uses, so 128 means create in both. All (~0, the long -1) sets every
 * bit, including the unused ones.
 */
using System;
using System.ComponentModel;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Core.Permissions {
    [TypeConverter(typeof(TypeConverters.EnumDescriptionTypeConverter)), Flags]
    public enum MonTagPermissions : long {
        [MonDisplayName(Name = "None")]
        None = 0,


        [MonDisplayName(Name = "Group Action")]
        // 8
        GroupAction = 1 << 3,

        [MonDisplayName(Name = "Create Tag")]
        // 128
        CreateTag = 1 << 7,

        [MonDisplayName(Name = "Update Tag")]
        // 256
        UpdateTag = 1 << 8,

        [MonDisplayName(Name = "Delete Tag")]
        // 512
        DeleteTag = 1 << 9,

        [MonDisplayName(Name = "All")]
        All = ~0
    }
}
