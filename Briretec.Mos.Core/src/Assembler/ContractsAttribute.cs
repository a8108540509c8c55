using System;

namespace Briretec.Mos.Core.Assembler
{
    /// <summary>
    /// Marks an interface as a settings contract: the members a device or address and its
    /// prototype share.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public sealed class ContractsAttribute : Attribute
    {
    }
}
