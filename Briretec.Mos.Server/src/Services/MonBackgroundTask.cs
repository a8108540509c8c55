/*
 * Wraps one queued unit of work together with the proxy and runtime user it runs for, holding
 * either a synchronous or an asynchronous delegate, never both. The queue checks IsAsync to choose
 * Execute or ExecuteAsync. Each passes the delegate a MonBackgroundTaskRunParameters that reads
 * and writes Hint, Reporter and the other values back on this object. As a status provider it
 * reports only Pending or InProgress and is never completed or expired. The queue replaces it with
 * a MonCompletedTask once the delegate returns or throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Briretec.Mos.Core;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Security.Runtime;

namespace Briretec.Mos.Server.Services
{
    public class MonBackgroundTask : IMonCompletionStatusProvider
    {
        /// <summary>
        /// A random identifier assigned at construction; the queue uses it as the dictionary key
        /// for status lookups.
        /// </summary>
        public Guid Uuid { get; } = Guid.NewGuid();

        /// <summary>
        ///     Признак, что задача выполняется
        /// </summary>
        private volatile bool _inProgress;

        private readonly Func
            <MonBackgroundTaskRunParameters, CancellationToken, MonActionResponse> _execute;

        private readonly Func
            <MonBackgroundTaskRunParameters, CancellationToken, Task<MonActionResponse>> _executeAsync;

        /// <summary>
        /// Shared constructor that requires exactly one of the two delegates. Passing both or
        /// neither throws ArgumentNullException, and proxy and user must not be null.
        /// </summary>
        private MonBackgroundTask
        (
            IMonServerProxy proxy,
            MonRuntimeUser user,
            Func<MonBackgroundTaskRunParameters, CancellationToken, MonActionResponse> execute,
            Func<MonBackgroundTaskRunParameters, CancellationToken, Task<MonActionResponse>> executeAsync
        )
        {
            if (execute == null && executeAsync == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            if (execute != null && executeAsync != null)
            {
                throw new ArgumentNullException(nameof(executeAsync));
            }

            Proxy = proxy ?? throw new ArgumentNullException(nameof(proxy));
            User = user ?? throw new ArgumentNullException(nameof(user));

            _execute = execute;
            _executeAsync = executeAsync;

            // Fixed at construction by which delegate was given.
            IsAsync = _executeAsync != null;
        }

        public MonBackgroundTask
        (
            IMonServerProxy proxy,
            MonRuntimeUser user,
            Func<MonBackgroundTaskRunParameters, CancellationToken, MonActionResponse> execute
        )
            : this(proxy, user, execute, null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public MonBackgroundTask
        (
            IMonServerProxy proxy,
            MonRuntimeUser user,
            Func<MonBackgroundTaskRunParameters, CancellationToken, Task<MonActionResponse>> executeAsync
        )
            : this(proxy, user, null, executeAsync)
        {
            if (executeAsync == null)
            {
                throw new ArgumentNullException(nameof(executeAsync));
            }
        }

        public MonActionResponse Execute(CancellationToken cancellationToken)
        {
            if (_execute == null)
            {
                throw new InvalidOperationException();
            }

            // Set before the delegate runs, so State reports InProgress from then on; nothing here
            // resets it.
            _inProgress = true;

            var parameters = new MonBackgroundTaskRunParameters(this);

            return _execute(parameters, cancellationToken);
        }

        public async Task<MonActionResponse> ExecuteAsync(CancellationToken cancellationToken)
        {
            if (_executeAsync == null)
            {
                throw new InvalidOperationException();
            }

            _inProgress = true;

            var parameters = new MonBackgroundTaskRunParameters(this);

            return await _executeAsync(parameters, cancellationToken);
        }

        public bool IsAsync { get; }
        
        #region IMonCompletionStatusProvider

        /// <summary>
        /// A pending or running task is never completed or expired, so the queue's cleanup sweep
        /// always skips it.
        /// </summary>
        public bool IsCompleted => false;

        /// <summary>
        ///     Подсказка, необходима для того, чтобы более корректно формировать строку состояния 
        /// </summary>
        public string Hint { get; set; }

        /// <summary>
        /// Некоторое содержимое, передаваемое в задачу
        /// </summary>
        public object Parameter { get; set; }

        public bool IsExpired => false;

        public MonBackgroundTaskState State =>
            !_inProgress
                ? MonBackgroundTaskState.Pending
                : MonBackgroundTaskState.InProgress;

        public IMonServerProxy Proxy { get; }

        public MonRuntimeUser User { get; }
        public MonProgressReporter Reporter { get; set; }

        public MonActionRequest Request { get; set; }
        /// <summary>
        /// Error and Response throw NotSupportedException here; results live on the
        /// MonCompletedTask that replaces this entry.
        /// </summary>
        public Exception Error => throw new NotSupportedException();
        public MonActionResponse Response => throw new NotSupportedException();

        #endregion

    }
}
