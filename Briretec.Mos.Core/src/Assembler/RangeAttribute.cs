using System;

namespace Briretec.Mos.Core.Assembler
{
    /// <summary>
    /// The inclusive bounds of a numeric contract setting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class RangeAttribute : Attribute
    {
        public long MinValue { get; set; }

        public long MaxValue { get; set; }
    }
}
