using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// A group of addresses read together, with a use count kept for each address.
    /// </summary>
    public abstract class MonAddressBlock<TDriverBundle, TDevice, TBaseAddress> 
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
    {
        /// <summary>
        /// Address and tag counters
        /// </summary>
        private readonly Dictionary<TBaseAddress, MonBlockAddressInfo> _addressesCounters;

        /// <summary>
        /// Has slave error
        /// </summary>
        private bool _hasSlaveError;

        /// <summary>
        /// Underlying read core
        /// </summary>
        /// <param name="args">Args</param>
        /// <returns>Raw states of the block addresses</returns>
        public abstract IEnumerable<MonRawStateBundle> UnderlyingReadCore(MonBlockUnderlyingReadArgs<TDevice, TDriverBundle> args);

        /// <summary>
        /// Address hit validation
        /// </summary>
        /// <param name="address">Requested address</param>
        /// <returns>Returns true if requested address within block</returns>
        public abstract bool IsAddressHit(TBaseAddress address);

        /// <summary>
        /// Get a debug info
        /// </summary>
        /// <param name="blockIndex">Block index</param>
        /// <returns>Debug text</returns>
        public abstract string GetDebugText(int blockIndex);

        protected MonAddressBlock(IDictionary<TBaseAddress, MonBlockAddressInfo> addresses)
        {
            if (addresses == null) throw new ArgumentNullException("addresses");

            // The dictionary is copied so that later changes by the caller do not reach the block.
            _addressesCounters = new Dictionary<TBaseAddress, MonBlockAddressInfo>(addresses);
        }

        /// <summary>
        /// Underlying read
        /// </summary>
        /// <param name="args">Arguments</param>
        /// <returns>Raw states of the block addresses</returns>
        public IEnumerable<MonRawStateBundle> UnderlyingRead(MonBlockUnderlyingReadArgs<TDevice, TDriverBundle> args)
        {
            try
            {
                // Success clears the warning latch, so the next failure is logged again.
                var res = UnderlyingReadCore(args);

                _hasSlaveError = false;
                args.Device.IncreaseGoodResponses();

                return res;
            }
            catch (MonBlockReadException ex)
            {
                args.Device.IncreaseBadResponses();

                // Only the first failure in a run of failures is logged, so a device that stays
                // offline does not flood the log.
                if (_hasSlaveError == false)
                {
                    args.Device.Log(args.Device, ex.Message, MonLogEventType.Warning);
                    _hasSlaveError = true;
                }

                // On a read failure, every address in the block gets a valueless state carrying
                // the exception's status and time.
                return Addresses.Keys.Select(address => new MonRawStateBundle(address, MonRawValueState.CreateWithoutValue(address.DataType, ex.Status, ex.UtcTime, ex.InnerException))).ToArray();
            }
        }

        /// <summary>
        /// Before add address
        /// </summary>
        /// <param name="args">Args</param>
        protected virtual void BeforeAddAddressInterceptor(MonDispatcherChangedArgs args)
        {
        }

        /// <summary>
        /// After add address
        /// </summary>
        /// <param name="args">Args</param>
        protected virtual void AfterAddAddressInterceptor(MonDispatcherChangedArgs args)
        {
        }

        /// <summary>
        /// Before remove address
        /// </summary>
        /// <param name="args">Args</param>
        protected virtual void BeforeRemoveAddressInterceptor(MonDispatcherChangedArgs args)
        {
        }

        /// <summary>
        /// After remove address
        /// </summary>
        /// <param name="args">Args</param>
        protected virtual void AfterRemoveAddressInterceptor(MonDispatcherChangedArgs args)
        {
        }

        /// <summary>
        /// Add new address to block
        /// </summary>
        /// <param name="args">Args</param>
        public void AddAddress(MonDispatcherAddArgs args)
        {
            // The cast throws if the address is not a TBaseAddress.
            var address = (TBaseAddress)args.Address;

            BeforeAddAddressInterceptor(args);

            // Adding an address again only increments its count, and the Info passed the second
            // time is ignored.
            if (_addressesCounters.ContainsKey(address))
            {
                _addressesCounters[address].NumberOfAddresses++;
            }
            else
            {
                _addressesCounters.Add(address, new MonBlockAddressInfo(1, args.Info));
            }

            AfterAddAddressInterceptor(args);
        }

        /// <summary>
        /// Remove address from block
        /// </summary>
        /// <param name="args">Args</param>
        public void RemoveAddress(MonDispatcherRemoveArgs args)
        {
            var address = (TBaseAddress)args.Address;

            // Removing an unknown address does not throw; it raises the initialization flag so the
            // blocks are rebuilt.
            if (_addressesCounters.ContainsKey(address))
            {
                BeforeRemoveAddressInterceptor(args);

                _addressesCounters[address].NumberOfAddresses--;

                // The address leaves the block only when its last user is removed.
                if (_addressesCounters[address].NumberOfAddresses == 0)
                {
                    _addressesCounters.Remove(address);
                }

                AfterRemoveAddressInterceptor(args);
            }
            else
            {
                args.InitializationFlag.TurnOn();
            }
        }

        /// <summary>
        /// Does block contain the address
        /// </summary>
        /// <param name="address">Address</param>
        /// <returns>Result</returns>
        public virtual bool ContainAddress(TBaseAddress address)
        {
            return _addressesCounters.ContainsKey(address);
        }

        /// <summary>
        /// Получить информацию обо всех адресах в блоке
        /// </summary>
        public IReadOnlyDictionary<TBaseAddress, MonBlockAddressInfo> Addresses
        {
            // Each call returns a new copy, so callers cannot change the counters by editing it,
            // though the info objects are shared.
            get { return _addressesCounters.ToDictionary(x => x.Key, x => x.Value); }
        }

        /// <summary>
        /// True once every address has been removed.
        /// </summary>
        public bool IsEmpty { get { return _addressesCounters.Count == 0; } }
    }
}
