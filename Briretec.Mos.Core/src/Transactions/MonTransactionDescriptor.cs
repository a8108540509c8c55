using System;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// Describes a transaction so that it can be stored and replayed in another context: which
    /// context made it, its id, the object it was started on and the call that started it. The
    /// serial number is where the stamps of the objects it creates start, so a replay creates
    /// objects with the same stamps.
    /// </summary>
    public class MonTransactionDescriptor
    {
        public MonTransactionDescriptor(IMonSummaryTrackingObject targetObject, MonCallerInfo callerInfo)
        {
            if (targetObject == null)
                throw new ArgumentNullException(nameof(targetObject));

            var context = targetObject.Context ?? throw new ArgumentException(Properties.Resources.Error_BadExecutionContext, nameof(targetObject));

            CallerInfo = callerInfo ?? throw new ArgumentNullException(nameof(callerInfo));
            TargetObjectPath = targetObject.GetObjectPath();
            ContextUid = context.GetUid();
            TransactionId = context.ChangeTracker.GetNextTransactionId();
            SerialNumber = context.ActualSerialNumber;
        }

        [JsonConstructor]
        private MonTransactionDescriptor(Guid contextUid, Guid transactionId, long serialNumber,
            MonStrongPath targetObjectPath, MonCallerInfo callerInfo)
        {
            ContextUid = contextUid;
            TransactionId = transactionId;
            SerialNumber = serialNumber;
            TargetObjectPath = targetObjectPath;
            CallerInfo = callerInfo;
        }

        /// <summary>
        /// The context the transaction was made in.
        /// </summary>
        [JsonProperty("contextUid")]
        public Guid ContextUid { get; private set; }

        [JsonProperty("transactionId")]
        public Guid TransactionId { get; private set; }

        /// <summary>
        /// The serial number of the making context when the transaction started.
        /// </summary>
        [JsonProperty("serialNumber")]
        public long SerialNumber { get; private set; }

        /// <summary>
        /// The object the transaction was started on.
        /// </summary>
        [JsonProperty("targetObjectPath")]
        public MonStrongPath TargetObjectPath { get; private set; }

        /// <summary>
        /// The property change or method call the transaction consists of.
        /// </summary>
        [JsonProperty("callerInfo")]
        public MonCallerInfo CallerInfo { get; private set; }

        /// <summary>
        /// The descriptor without its call, for a changelog sent back to the context that made the
        /// transaction: that context replays it from its own copy and needs only the ids.
        /// </summary>
        public MonTransactionDescriptor CreateLightweight()
        {
            return new MonTransactionDescriptor(ContextUid, TransactionId, SerialNumber, TargetObjectPath, null);
        }

        public override string ToString()
        {
            return CallerInfo.GetTextDescription();
        }
    }
}
