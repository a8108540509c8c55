/*
 * Change tracker modes: tracking, redo, undo and sync.
 */
namespace Briretec.Mos.Core.Transactions
{
    public enum MonChangeTrackerMode
    {
        Tracking,

        Redo,

        Undo,

        Sync
    }
}
