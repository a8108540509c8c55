using System;

namespace Briretec.Mos.Stores
{
    /// <summary>
    /// Marks a class that takes its aspects over from its base class instead of declaring its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class MonInheritedAttribute : Attribute
    {
    }
}
