/*
 * Wraps a change-tracking operation so that it is built only while the subject's context is
 * tracking changes, and hands it to the context's current transaction when the wrapper is
 * disposed. Begin checks the subject and returns either null or a wrapper around the operation
 * from the factory. Callers then mark success and dispose. Because Begin can return null, callers
 * must accept a null wrapper, which a using statement does.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Utils
{
    public class MonOperationContext<TOperation, TItem> : IDisposable
        where TOperation : IMonOperationBase
        where TItem : IMonSummaryTrackingObject
    {
        private readonly IMonContext _context;

        public static MonOperationContext<TOperation, TItem> Begin(IMonSummaryTrackingObject subject, Func<TOperation> construct)
        {
            if (subject == null)
            {
                throw new ArgumentNullException(nameof(subject));
            }

            // An uninitialized subject yields null before its context is checked, so no operation
            // is built and nothing is recorded.
            if (!subject.MetaInfo.IsInitialized)
            {
                return null;
            }

            if (subject.Context == null)
            {
                throw new InvalidOperationException(Resources.Error_BadExecutionContext);
            }

            // Only builds an operation while changes are tracked; during undo, redo or sync no
            // operation is built and null is returned.
            if (subject.Context.ChangeTracker.CurrentMode == MonChangeTrackerMode.Tracking)
            {
                TOperation trackOperation = construct();
                return new MonOperationContext<TOperation, TItem>(subject.Context, trackOperation);
            }

            return null;
        }

        private MonOperationContext(IMonContext context, TOperation operation)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            if (operation == null)
            {
                throw new ArgumentNullException(nameof(operation));
            }

            Operation = operation;
        }

        /// <summary>
        /// Adds the operation to whichever transaction is current at disposal time, not at Begin,
        /// whether or not SuccessfulCompletion was called. It then lets that transaction's
        /// reporter, if there is one, refresh its operation count.
        /// </summary>
        public void Dispose()
        {
            IMonOperationBase operation = Operation;
            MonTransaction currentTransaction = _context.ChangeTracker.CurrentTransaction;
            currentTransaction.AddOperation(operation);
            currentTransaction.Reporter?.UpdateOperationCount();
        }

        public void SuccessfulCompletion()
        {
            Operation.SuccessfulCompletion();
        }

        public TOperation Operation { get; }
    }
}
