/*
 * Base event arguments for undo notifications, holding a transaction count that only the
 * constructor sets.
 */
using System;

namespace Briretec.Mos.Core.Transactions {
    public abstract class MonUndoEventArgs : EventArgs {
        protected MonUndoEventArgs(int numberOfTransactions) {
            NumberOfTransactions = numberOfTransactions;
        }
        public int NumberOfTransactions { get; private set; }
    }
}
