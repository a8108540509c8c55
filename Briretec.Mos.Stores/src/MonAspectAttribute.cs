using System;

namespace Briretec.Mos.Stores
{
    /// <summary>
    /// Marks a class or an accessor as tracked by the object model's aspects. The tracking itself is
    /// done by the object model (field settings, property interceptors); the mark weaves nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class MonAspectAttribute : Attribute
    {
    }
}
