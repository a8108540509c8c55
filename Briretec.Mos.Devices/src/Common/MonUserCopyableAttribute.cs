using System;

namespace Briretec.Mos.Devices.Common
{
    /// <summary>
    /// Marks an address prototype that a user may copy from one tag to another.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonUserCopyableAttribute : Attribute
    {
    }
}
