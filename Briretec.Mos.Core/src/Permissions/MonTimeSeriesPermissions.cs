/*
 * A long flags enum of time-series rights on bits 3, 7, 8 and 9, leaving bits 0 to 2 and 4 to 6
 * unnamed. Create plus delete is 128 | 512 = 640, and All (~0, the long -1) covers every bit.
 */
using System;
using System.ComponentModel;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Core.Permissions {
    [TypeConverter(typeof(TypeConverters.EnumDescriptionTypeConverter)), Flags]
    public enum MonTimeSeriesPermissions : long {
        [MonDisplayName(Name = "None")]
        None = 0,
        
        [MonDisplayName(Name = "Group Action")]
        GroupAction = 1 << 3, // 8

        [MonDisplayName(Name = "Create Time Series")]
        CreateTimeSeries = 1 << 7, // 128

        [MonDisplayName(Name = "Update Time Series")]
        UpdateTimeSeries = 1 << 8, // 256

        [MonDisplayName(Name = "Delete Time Series")]
        DeleteTimeSeries = 1 << 9, // 512

        [MonDisplayName(Name = "All")]
        All = ~0
    }
}
