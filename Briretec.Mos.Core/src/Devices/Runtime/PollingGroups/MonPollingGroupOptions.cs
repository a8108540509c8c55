using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    /// <summary>
    /// What a polling group is initialized with: its first addresses with their polling info, and
    /// the comparer that keeps the addresses of the group sorted.
    /// </summary>
    public class MonPollingGroupOptions<TBaseAddress>
    {
        public MonPollingGroupOptions([NotNull] IEnumerable<(TBaseAddress Address, MonPollingAddressInfo Info)> items, IComparer<TBaseAddress> comparer)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            // Copied once, so the options do not depend on a lazy sequence of the caller.
            Items = items.ToArray();
            Comparer = comparer ?? Comparer<TBaseAddress>.Default;
        }

        public IReadOnlyList<(TBaseAddress Address, MonPollingAddressInfo Info)> Items { get; }

        public IComparer<TBaseAddress> Comparer { get; }
    }
}
