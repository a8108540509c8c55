using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Marks a class whose instances are tracked objects: changes to their settings are tracked.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class TrackingObjectAttribute : Attribute
    {
    }
}
