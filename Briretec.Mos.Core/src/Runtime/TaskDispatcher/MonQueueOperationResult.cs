/*
 * Holds the outcome of a queue operation as a result kind and an optional target task.
 */
using Briretec.Mos.Core.Annotations;
namespace Briretec.Mos.Core.Runtime.TaskDispatcher {
    public class MonQueueOperationResult {
        public static readonly MonQueueOperationResult Destroyed = new MonQueueOperationResult(MonQueueOperationResultKind.Destroyed);

        [CanBeNull]
        public IMonQueuedTaskBase TargetTask { get; }
        public MonQueueOperationResultKind Result { get; }

        /// <summary>
        /// Destroyed is rejected here, so the shared Destroyed field is the only holder of that
        /// kind.
        /// </summary>
        public MonQueueOperationResult(MonQueueOperationResultKind result, [CanBeNull] IMonQueuedTaskBase targetTask) {
            if (result == MonQueueOperationResultKind.Destroyed) {
                throw new System.ArgumentOutOfRangeException(nameof(result));
            }

            this.Result = result;
            this.TargetTask = targetTask;
        }

        /// <summary>
        /// Used only by the Destroyed field; Default is rejected here and TargetTask stays null.
        /// </summary>
        MonQueueOperationResult(MonQueueOperationResultKind result) {
            if (result == MonQueueOperationResultKind.Default) {
                throw new System.ArgumentOutOfRangeException(nameof(result));
            }
            this.Result = result;
        }
    }
}
