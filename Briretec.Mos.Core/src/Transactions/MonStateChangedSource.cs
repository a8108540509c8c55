/*
 * The cause of a state change: new, undo, commit, redo or forced.
 */
namespace Briretec.Mos.Core.Transactions
{
    public enum MonStateChangedSource
    {
        New,

        Undo,

        Commit,

        Redo,

        Forced
    }
}
