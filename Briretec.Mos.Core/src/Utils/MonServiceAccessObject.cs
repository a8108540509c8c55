using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Holds the services of an object, ordered by the comparer given at construction; services
    /// that compare equal keep the order of registration. Lookups by service type return the
    /// services in that order.
    /// </summary>
    public class MonServiceAccessObject<TService> : IMonServiceAccessObject, IEnumerable<TService>
    {
        private readonly object _sync = new object();
        private readonly IComparer<TService> _comparer;
        private TService[] _services = Array.Empty<TService>();

        public MonServiceAccessObject(IComparer<TService> comparer)
        {
            _comparer = comparer ?? throw new ArgumentNullException(nameof(comparer));
        }

        /// <summary>
        /// Adds the service after every registered service that does not sort after it.
        /// </summary>
        public void Register(TService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            lock (_sync)
            {
                var list = new List<TService>(_services);
                list.AddSorted(service, x => x, _comparer);
                // Readers always see a complete array, so iteration needs no lock.
                _services = list.ToArray();
            }
        }

        public void Iterate<T>(Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            foreach (var service in _services.OfType<T>())
            {
                action(service);
            }
        }

        /// <summary>
        /// Returns the first service of type T, or the default of T when none is registered.
        /// </summary>
        public T GetService<T>()
        {
            return _services.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetServices<T>()
        {
            return _services.OfType<T>().ToArray();
        }

        /// <summary>
        /// Awaits the action on each service of type T in turn; a cancelled token stops before the
        /// next service.
        /// </summary>
        public async Task IterateAsync<T>(Func<T, object, CancellationToken, Task> action, object state, CancellationToken cancellationToken)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            foreach (var service in _services.OfType<T>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                await action(service, state, cancellationToken).ConfigureAwait(false);
            }
        }

        public IEnumerator<TService> GetEnumerator()
        {
            return ((IEnumerable<TService>)_services).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
