/*
 * Groups the controller's valid addresses into read blocks by key. Keys are taken from
 * ValidAddressesWithInfo and deduplicated in first-seen order, after sorting when a KeyComparer is
 * given. They are then cut into runs of at most KeysPerBlock keys, and the derived CreateBlock
 * turns each run into one block. KeysPerBlock starts from the constructor value and is replaced
 * during device inspection by the device's items-per-request count. Derived classes supply key
 * extraction, key ordering and block construction.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Implements a device controller that contains logic for dispatching.
    /// </summary>
    /// <typeparam name="TDriverBundle">Driver bundle</typeparam>
    /// <typeparam name="TAddressKey">Key type of address</typeparam>
    /// <typeparam name="TBaseAddress">Address prototype</typeparam>
    /// <typeparam name="TDevice">Device prototype</typeparam>
    public abstract class MonCapacityBlockController<TDriverBundle, TAddressKey, TBaseAddress, TDevice, TScan> : MonBlockController<TDriverBundle, TDevice, TBaseAddress, TScan>, IMonCapacityDispatcher
        where TBaseAddress : IMonDataAddressPrototype
        where TDevice : IMonDevicePrototype
        where TScan : MonScanInfo<TDriverBundle, TDevice>
    {
        /// <summary>
        /// Create an block
        /// </summary>
        /// <param name="addresses">Addresses</param>
        /// <returns>Created block</returns>
        protected abstract MonCapacityAddressBlock<TDriverBundle, TBaseAddress, TDevice, TAddressKey> CreateBlock(IDictionary<TBaseAddress, MonBlockAddressInfo> addresses);

        /// <summary>
        /// Get a key by address
        /// </summary>
        /// <param name="prototype">Prototype</param>
        /// <returns>Key</returns>
        public abstract TAddressKey GetKeyByAddress(TBaseAddress prototype);

        /// <summary>
        /// Comparer for the key list
        /// </summary>
        [CanBeNull]
        public abstract IComparer<TAddressKey> KeyComparer { get; }

        protected MonCapacityBlockController(uint updateRate, int keysPerBlock, IMonRuntimeBlockDevice owner)
            : base(updateRate, owner)
        {
            KeysPerBlock = keysPerBlock;
        }

        /// <summary>
        /// Returns ItemsPerRequest for a device that implements IMonCommonCapacityDevice. Any other
        /// device throws NotSupportedException, so controllers for such devices must override this.
        /// </summary>
        protected virtual int GetActualItemsPerBlock(TDevice device)
        {
            var capacityDevice = device as IMonCommonCapacityDevice;

            if (capacityDevice != null)
            {
                return capacityDevice.ItemsPerRequest;
            }

            throw new NotSupportedException("Could not get the number of items per block");
        }

        protected override void InspectDeviceCore(MonInspectDeviceArgs<TDevice> args)
        {
            var itemsPerBlock = GetActualItemsPerBlock(args.Device);

            // Prepare is turned on only when the count differs, so an unchanged device leaves the
            // flag off and KeysPerBlock as it is.
            if (KeysPerBlock != itemsPerBlock)
            {
                KeysPerBlock = itemsPerBlock;
                args.Prepare.TurnOn();
            }
        }

        /// <summary>
        /// The order of this list decides which keys share a block. For addresses whose keys are B,
        /// A, B and a comparer that puts A first, the result is [A, B]. Without a comparer it keeps
        /// first appearance, giving [B, A].
        /// </summary>
        private IList<TAddressKey> GetUsedKeys()
        {
            List<TBaseAddress> temp;

            if (KeyComparer != null)
            {
                temp = ValidAddressesWithInfo
                    .Select(x => x.Item1)
                    .OrderBy(GetKeyByAddress, KeyComparer)
                    .ToList();
            }
            else
            {
                temp = ValidAddressesWithInfo
                    .Select(x => x.Item1)
                    .ToList();
            }

            var result = new List<TAddressKey>();

            foreach (var item in temp)
            {
                var key = GetKeyByAddress(item);

                // Deduplication uses List.Contains with the key type's default equality, which is
                // a linear search for each address.
                if (result.Contains(key) == false)
                {
                    result.Add(key);
                }
            }

            return result;
        }

        /// <summary>
        /// Scans every valid address for each key and compares keys with object.Equals, which
        /// matches the equality used when building the key list.
        /// </summary>
        private IEnumerable<Tuple<TBaseAddress, MonDispatcherAddressInfo>> GetAddressesByKey(TAddressKey key)
        {
            return ValidAddressesWithInfo
                .Where(x => Equals(GetKeyByAddress(x.Item1), key))
                .Select(x => new Tuple<TBaseAddress, MonDispatcherAddressInfo>(x.Item1, x.Item2));
        }

        protected override MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>[] GenerateBlocks(MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>[] prevBlocks, CancellationToken сancellationToken)
        {
            var result = new List<MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>>();
            var currAddresses = new Dictionary<TBaseAddress, MonBlockAddressInfo>();

            var keys = GetUsedKeys();

            // With 5 keys and KeysPerBlock 2, runs are flushed at i=2 and i=4, giving blocks for
            // keys [0,1] and [2,3], plus a trailing [4] after the loop. A KeysPerBlock of zero
            // makes the modulo throw DivideByZeroException.
            for (var i = 0; i < keys.Count; i++)
            {
                if (i % KeysPerBlock == 0 && i != 0)
                {
                    // Hands CreateBlock a copy of the current run, then starts a fresh dictionary
                    // for the next run.
                    result.Add(CreateBlock(new Dictionary<TBaseAddress, MonBlockAddressInfo>(currAddresses)));
                    currAddresses = new Dictionary<TBaseAddress, MonBlockAddressInfo>();
                }

                foreach (var addressKVP in GetAddressesByKey(keys[i]))
                {
                    // Seeds each entry's use count with the number of tags at the address. The
                    // block's AddAddress and RemoveAddress later raise and lower this same count.
                    currAddresses.Add(addressKVP.Item1, new MonBlockAddressInfo(addressKVP.Item2.Tags.Count, addressKVP.Item2));
                }
            }

            // Flushes the last partial run. With no keys, nothing is added and an empty array is
            // returned.
            if (currAddresses.Any())
            {
                result.Add(CreateBlock(new Dictionary<TBaseAddress, MonBlockAddressInfo>(currAddresses)));
            }

            return result.Cast<MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>>().ToArray();
        }

        /// <summary>
        /// The maximum number of keys per block
        /// </summary>
        public int KeysPerBlock { get; set; }
    }
}
