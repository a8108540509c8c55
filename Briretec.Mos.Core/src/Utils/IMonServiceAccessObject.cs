/*
 * Looks up services by type, one or all, and runs an action over them, either synchronously or
 * asynchronously with caller state and cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Core.Utils
{
    public interface IMonServiceAccessObject
    {
        void Iterate<T>(Action<T> action);

        T GetService<T>();

        IEnumerable<T> GetServices<T>();

        Task IterateAsync<T>(
            Func<T, object, CancellationToken, Task> action, object state,
            CancellationToken cancellationToken);
    }
}
