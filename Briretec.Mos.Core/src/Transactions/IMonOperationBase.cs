/*
 * An operation that lists the tracked objects it affects and can be undone, redone and marked
 * complete.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Transactions
{
    public interface IMonOperationBase
    {
        IEnumerable<IMonTrackingObject> AffectedItems { get; }

        void Undo();

        void Redo();

        void SuccessfulCompletion();
    }
}
