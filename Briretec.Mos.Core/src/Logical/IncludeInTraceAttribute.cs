using System;

namespace Briretec.Mos.Core.Logical
{
    /// <summary>
    /// Marks a type whose instances are included in trace output.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class IncludeInTraceAttribute : Attribute
    {
    }
}
