using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// A unit of changes made in a context: it records the operations of one outer property change
    /// or method call, in nested scopes, so that they can be undone and redone together. It also
    /// hands out the serial numbers of the stamps of the objects created in it.
    /// </summary>
    public abstract class MonTransaction
    {
        private long _actualSerialNumber;

        protected MonTransaction(IMonContext context, MonTransactionDescriptor descriptor, MonTransactionSettings settings)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            Settings = settings ?? MonTransactionSettings.Default;

            // Numbering continues from where the transaction started in the context that made
            // it, so a replay, here or in another context, gives the same stamps.
            _actualSerialNumber = descriptor.SerialNumber;
        }

        public IMonContext Context { get; }

        public MonTransactionDescriptor Descriptor { get; }

        public MonTransactionSettings Settings { get; }

        /// <summary>
        /// Progress of the work done in the transaction, or null.
        /// </summary>
        public MonProgressReporter Reporter { get; set; }

        /// <summary>
        /// The last serial number handed out.
        /// </summary>
        public long ActualSerialNumber
        {
            get
            {
                lock (Context.SyncRoot)
                {
                    return _actualSerialNumber;
                }
            }
        }

        /// <summary>
        /// Hands out the next serial number for a stamp.
        /// </summary>
        public long GetNextSerialNumber()
        {
            lock (Context.SyncRoot)
            {
                return ++_actualSerialNumber;
            }
        }

        public abstract void OpenScope();

        /// <summary>
        /// Closes the innermost scope; with performUndo the operations recorded in it are undone.
        /// </summary>
        public abstract void CloseScope(bool performUndo);

        public abstract void AddOperation(IMonOperationBase operation);

        public abstract IEnumerable<IMonOperationBase> Operations { get; }

        public abstract bool IsEmpty { get; }

        public abstract string DisplayText { get; }

        public override string ToString()
        {
            return DisplayText;
        }
    }
}
