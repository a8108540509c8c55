using System;

namespace Briretec.Mos.Core.DataModel
{
    /// <summary>
    /// Marks the setter of a write-once ID: the ID is set while the object is built or loaded, and
    /// is not a member a caller may run as a transaction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = true)]
    public sealed class MonSetIDCallerAccessAttribute : Attribute
    {
    }
}
