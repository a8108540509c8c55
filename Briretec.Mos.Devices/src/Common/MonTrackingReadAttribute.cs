using System;

namespace Briretec.Mos.Devices.Common
{
    /// <summary>
    /// Marks a class whose setting reads are tracked as well as its changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonTrackingReadAttribute : Attribute
    {
    }
}
