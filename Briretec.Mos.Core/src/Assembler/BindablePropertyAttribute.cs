using System;

namespace Briretec.Mos.Core.Assembler
{
    /// <summary>
    /// Marks a contract member as a bindable setting; Index orders it among the settings of the
    /// contract.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class BindablePropertyAttribute : Attribute
    {
        public int Index { get; set; }
    }
}
