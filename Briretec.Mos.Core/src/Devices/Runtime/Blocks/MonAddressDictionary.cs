using Briretec.Mos.Core.Utils;
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Ordered dictionary for addresses, which enables order by index
    /// </summary>
    /// <typeparam name="TBaseAddress">The address (key) type</typeparam>
    public class MonAddressDictionary<TBaseAddress>
        : MonOrderedDictionary<TBaseAddress, MonBlockAddressInfo>
        where TBaseAddress : IMonDataAddressPrototype
    {
        /// <summary>
        /// Both lists may be null. Ordering follows the given comparator.
        /// </summary>
        public MonAddressDictionary([CanBeNull] IList<TBaseAddress> keys, [CanBeNull] IList<MonBlockAddressInfo> values, IComparer<TBaseAddress> comparator)
            :base(keys, values, comparator)
        {
        }
    }
}
