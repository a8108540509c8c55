using System;

namespace Briretec.Mos.Devices.Common
{
    /// <summary>
    /// Marks a class whose members let exceptions pass to the caller unhandled.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonNoErrorHandlingAttribute : Attribute
    {
    }
}
