using System;

namespace Briretec.Mos.Devices.Common
{
    /// <summary>
    /// Marks an address whose meaning depends on the settings of the device it belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonDeviceContextDependentAttribute : Attribute
    {
    }
}
