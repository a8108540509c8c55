/*
 * Flag set of access rights stored as a long, so members combine bitwise and display through the
 * enum description converter.
 */
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.TypeConverters;
using System;
using System.ComponentModel;

namespace Briretec.Mos.Core.Permissions
{
    /// <summary>
    /// Описывает доступ к объектам и свойствам.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    [Flags]
    public enum MonDataAccessPermissions : long
    {
        /// <summary>
        /// No bit is set, so no right is granted.
        /// </summary>
        None = 0,
        [MonDisplayName(Name = "Read Value")]
        Read = 1,
        [MonDisplayName(Name = "Write Value")]
        Write = 2,
        [MonDisplayName(Name = "Browsing")]
        Browsing =4,
        [MonDisplayName(Name = "Write Diagnostics")]
        WriteDiagnostics = 8,
        /// <summary>
        /// A value of -1 sets every bit, so it contains Read | Write | Browsing | WriteDiagnostics
        /// (15).
        /// </summary>
        [MonDisplayName(Name = "All")]
        All = -1,
    }
}
