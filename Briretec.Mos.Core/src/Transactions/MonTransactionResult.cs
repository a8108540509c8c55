using System;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// The result a transaction is closed with: success, or a failure with the error that caused
    /// it (the error is rethrown when the transaction closes).
    /// </summary>
    public class MonTransactionResult
    {
        public MonTransactionResult()
            : this(MonTransactionResultType.Success, null)
        {
        }

        public MonTransactionResult(MonTransactionResultType resultType, Exception error)
        {
            if (resultType == MonTransactionResultType.Failed && error == null)
                throw new ArgumentNullException(nameof(error));

            ResultType = resultType;
            Error = error;
        }

        public MonTransactionResultType ResultType { get; }

        public Exception Error { get; }
    }
}
