using System;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// How a change made by the marked setter takes part in the undo and redo of its transaction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class UndoRedoTransactionBehaviorAttribute : Attribute
    {
        public UndoRedoTransactionBehaviorAttribute(MonTransactionBehaviors behavior)
        {
            Behavior = behavior;
        }

        public MonTransactionBehaviors Behavior { get; }
    }
}
