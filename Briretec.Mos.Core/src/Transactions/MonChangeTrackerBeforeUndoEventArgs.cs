/*
 * Event arguments that carry only the transaction count stored by MonUndoEventArgs.
 */
namespace Briretec.Mos.Core.Transactions {
    public class MonChangeTrackerBeforeUndoEventArgs : MonUndoEventArgs {
        public MonChangeTrackerBeforeUndoEventArgs(int numberOfTransactions) : base(numberOfTransactions) { }
    }
}
