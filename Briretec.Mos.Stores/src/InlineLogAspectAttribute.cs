using System;

namespace Briretec.Mos.Stores
{
    /// <summary>
    /// Marks a class whose calls are written to the diagnostic log. Logging is done where the code
    /// writes it; the mark weaves nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class InlineLogAspectAttribute : Attribute
    {
    }
}
