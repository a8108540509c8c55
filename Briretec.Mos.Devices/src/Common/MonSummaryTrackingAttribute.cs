using System;

namespace Briretec.Mos.Devices.Common
{
    /// <summary>
    /// Marks a class whose changes count in the summary of its owner.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonSummaryTrackingAttribute : Attribute
    {
    }
}
