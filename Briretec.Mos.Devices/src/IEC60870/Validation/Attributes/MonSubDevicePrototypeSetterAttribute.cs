using System;

namespace Briretec.Mos.Devices.IEC60870.Validation.Attributes
{
    /// <summary>
    /// Marks the setter of a sub-device prototype setting that the sub-device takes over when it is
    /// filled from the prototype.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class MonSubDevicePrototypeSetterAttribute : Attribute
    {
    }
}
