using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Tags;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Defines an address block with block capacity.
    /// </summary>
    /// <typeparam name="TBaseAddress">The type of the address.</typeparam>
    /// <typeparam name="TDriveBundle">The type of the device drive bundle.</typeparam>
    /// <typeparam name="TKey">The type of the block key.</typeparam>
    public abstract class MonCapacityAddressBlock<TDriveBundle, TBaseAddress, TDevice, TKey> : 
        MonAddressBlock<TDriveBundle, TDevice, TBaseAddress> 
        where TBaseAddress:IMonDataAddressPrototype
        where TDevice : IMonDevicePrototype
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="addresses">The address hash.</param>
        /// <param name="keysPerBlock">The number of keys per block.</param>
        /// <param name="getKeyFunc">The get key function.</param>
        protected MonCapacityAddressBlock(IDictionary<TBaseAddress, MonBlockAddressInfo> addresses,  int keysPerBlock, Func<TBaseAddress, TKey> getKeyFunc)
            : base(addresses)
        {

            // A null key function would only fail later inside IsAddressHit, so it is rejected
            // here while the block is being built.
            if (getKeyFunc == null)
            {
                throw new ArgumentNullException("getKeyFunc");
            }
            // No range check is made; with zero or a negative value the capacity test in
            // IsAddressHit is always met, so only IsKeyHit decides.
            _keysPerBlock = keysPerBlock;
            this.GetKeyFunc = getKeyFunc;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the get key function.
        /// </summary>
        public Func<TBaseAddress, TKey> GetKeyFunc { get; private set; }

        #endregion

        #region MonAddressBlock<TBaseAddress> Members

        /// <summary>
        /// Returns display text.
        /// </summary>
        /// <param name="blockIndex">Zero based index of the block in array.</param>
        /// <returns>
        /// String.
        /// </returns>
        public override string GetDebugText(int blockIndex)
        {
            // Counts addresses, not distinct keys, so the number can exceed the key capacity of
            // the block.
            return string.Format("Read [{0}] : AddressCount={1}", blockIndex, this.Addresses.Count);
        }

        /// <summary>
        /// Checks if the block can handle this address.
        /// </summary>
        /// <param name="address">The address to add.</param>
        /// <returns>
        /// True if the adress is hits.
        /// </returns>
        public sealed override bool IsAddressHit(TBaseAddress address)
        {
            // The key function runs on every check, so it must give the same key for equal
            // addresses and must not throw.
            TKey key = GetKeyFunc(address);

            // The capacity test compares the address count against the key limit. A key the block
            // already holds is accepted even when full. With a limit of 4 and 4 addresses, a fifth
            // address is accepted only if IsKeyHit reports its key.
            if (this.Addresses.Keys.Count() >= _keysPerBlock && IsKeyHit(key) == false)
            {
                return false;
            }

            // Below capacity any address is accepted, even one whose key the block has not seen.
            return true;
        }

        /// <summary>
        /// Reports whether the key is already covered by this block; only consulted once the block
        /// is full.
        /// </summary>
        protected abstract bool IsKeyHit(TKey key);

        #endregion

        #region Private Fields
        private readonly int _keysPerBlock;
        #endregion
    }
}
