using System;

namespace Briretec.Mos.Devices.Common
{
    /// <summary>
    /// Marks a class whose setting changes are tracked.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonTrackingAttribute : Attribute
    {
    }
}
