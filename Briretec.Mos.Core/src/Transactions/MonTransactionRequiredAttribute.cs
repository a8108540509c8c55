using System;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// Marks a setter that may only be called inside a transaction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class MonTransactionRequiredAttribute : Attribute
    {
    }
}
