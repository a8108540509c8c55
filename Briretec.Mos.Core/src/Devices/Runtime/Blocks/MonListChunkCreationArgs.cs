using Briretec.Mos.Core.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// The arguments used when creating runtime block for capacity based blocks
    /// </summary>
    /// <typeparam name="TBaseAddress">The type for base address behind the runtime location</typeparam>
    /// <typeparam name="TAddressKey">Derived address key by which the blocks are created (e.g. by address, by register)</typeparam>
    public class MonListChunkCreationArgs<TBaseAddress, TAddressKey> : MonChunkCreationArgs<TBaseAddress>
    {
        /// <summary>
        /// Capacity
        /// <remarks>The block size</remarks>
        /// </summary>
        public int Size { get; }

        /// <summary>
        /// Method to get the key from the address
        /// </summary>
        public Func<TBaseAddress, TAddressKey> TranslateAddressToKey { get; }

        /// <summary>
        /// The key comparer
        /// </summary>
        public IComparer<TAddressKey> KeyComparer { get; }

        /// <summary>
        /// The serial number of the block
        /// </summary>
        public int SerialNumber { get; }

        /// <summary>
        /// Size is stored without any check. The other two delegates and the comparer are required,
        /// and addressComparer is passed through as given.
        /// </summary>
        public MonListChunkCreationArgs([NotNull] OrderedDictionary orderedList, int size, [NotNull] Func<TBaseAddress, TAddressKey> translateAddressToKey, IComparer<TBaseAddress> addressComparer, [NotNull] IComparer<TAddressKey> keyComparer, int serialNumber)
            :base(orderedList, addressComparer)
        {
            // This is the limit that was in force when the block was built. A later change in the
            // controller's Size does not update it, only a rebuild does.
            Size = size;
            TranslateAddressToKey = translateAddressToKey ?? throw new ArgumentNullException(nameof(translateAddressToKey));
            KeyComparer = keyComparer ?? throw new ArgumentNullException(nameof(keyComparer));
            SerialNumber = serialNumber;
        }
    }
}
