using System;

namespace Briretec.Mos.Devices.Common
{
    /// <summary>
    /// Marks a class or setting as read-only (or not) for callers outside the object model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class MonReadOnlyAttribute : Attribute
    {
        public MonReadOnlyAttribute(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; }
    }
}
