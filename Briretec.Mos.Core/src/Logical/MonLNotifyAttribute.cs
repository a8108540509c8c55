using System;

namespace Briretec.Mos.Core.Logical
{
    /// <summary>
    /// Marks a prototype property whose changes are announced to observers of the prototype.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class MonLNotifyAttribute : Attribute
    {
        /// <summary>
        /// When true, a change of the value is announced without an explicit call.
        /// </summary>
        public bool AutoNotifyOnValueChange { get; set; }
    }
}
