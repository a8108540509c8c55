using System;

namespace Briretec.Mos.Core.Misc
{
    /// <summary>
    /// Marks a contract setting whose name is shown spelled out (from the member name) where no
    /// display name is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class VerboseNameAttribute : Attribute
    {
    }
}
