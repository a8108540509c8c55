using System;

namespace Briretec.Mos.Devices.Common
{
    /// <summary>
    /// Marks a class whose members signal errors by throwing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonErrorSignalingAttribute : Attribute
    {
    }
}
