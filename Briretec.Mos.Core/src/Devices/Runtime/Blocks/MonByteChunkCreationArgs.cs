/*
 * Carries the inputs for building an address chunk. The constructor unpacks an ordered dictionary
 * of addresses and their block infos into two parallel arrays and keeps the address comparer. The
 * byte variant adds a flag saying whether the chunk holds an array. MonByteBlockOrdinal is a key
 * for ordering byte blocks by start address, order and size.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    public class MonByteChunkCreationArgs<TBaseAddress> : MonChunkCreationArgs<TBaseAddress>
    {
        /// <summary>
        /// Gets a flag of data blocks is array.
        /// </summary>
        public bool IsArray { get; }

        /// <summary>
        /// Null checks on the dictionary and the comparer are done by the base constructor, so this
        /// one only stores the array flag.
        /// </summary>
        public MonByteChunkCreationArgs([NotNull] System.Collections.Specialized.OrderedDictionary orderedList, bool isArray, System.Collections.Generic.IComparer<TBaseAddress> addressComparer)
            :base(orderedList, addressComparer)
        {
            IsArray = isArray;
        }
    }

    public class MonChunkCreationArgs<TBaseAddress>
    {
        /// <summary>
        /// Gets a list of initial addresses.
        /// </summary>
        public TBaseAddress[] InitialAddresses { get; }

        /// <summary>
        /// Gets a list of corrsponding data address information.
        /// </summary>
        public MonBlockAddressInfo[] InitialInfos { get; }

        /// <summary>
        /// Gets a copmarison object for comparing two base addresses.
        /// </summary>
        public IComparer<TBaseAddress> AddressComparer { get; }

        public MonChunkCreationArgs([NotNull] System.Collections.Specialized.OrderedDictionary orderedList, [NotNull] System.Collections.Generic.IComparer<TBaseAddress> addressComparer)
        {
            if (orderedList == null)
            {
                throw new System.ArgumentNullException(nameof(orderedList));
            }

            // OrderedDictionary lists keys and values in insertion order, so InitialAddresses[i]
            // is paired with InitialInfos[i]. Cast throws InvalidCastException on the first key
            // that is not a TBaseAddress.
            InitialAddresses = orderedList.Keys.Cast<TBaseAddress>().ToArray();
            // Each value must be a MonBlockAddressInfo, or the cast throws.
            InitialInfos = orderedList.Values.Cast<MonBlockAddressInfo>().ToArray();
            AddressComparer = addressComparer ?? throw new System.ArgumentNullException(nameof(addressComparer));
        }
    }

    public class MonByteBlockOrdinal
    {
        public MonByteBlockOrdinal(int startAddress, int order, int size)
        {
            StartAddress = startAddress;
            Order = order;
            Size = size;
        }

        public int StartAddress { get; }

        public int Order { get; }

        public int Size { get; }

        /// <summary>
        /// A Size of -1 marks a non-array ordinal; any other value, including 0, counts as an
        /// array.
        /// </summary>
        public bool IsArray => Size != -1;
    }
}
