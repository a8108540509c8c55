/*
 * Event arguments that carry a transaction count stored by the base class, an IsUndo flag, and the
 * transactions involved, exposed as a sequence.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Transactions {
    public class MonChangeTrackerAfterUndoEventArgs : MonUndoEventArgs {
        public MonChangeTrackerAfterUndoEventArgs(int numberOfTransactions, [NotNull]MonTransaction[] transactions, bool isUndo) : base(numberOfTransactions) {
            IsUndo = isUndo;
            // A null array throws ArgumentNullException, so Transactions is never null.
            Transactions = transactions ?? throw new ArgumentNullException("transactions");
        }

        public bool IsUndo { get; }

        public IEnumerable<MonTransaction> Transactions { get; private set; }
    }
}
