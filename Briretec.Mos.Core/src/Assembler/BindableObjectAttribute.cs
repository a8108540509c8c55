using System;

namespace Briretec.Mos.Core.Assembler
{
    /// <summary>
    /// Marks a contract whose implementations are bound as a whole object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BindableObjectAttribute : Attribute
    {
    }
}
