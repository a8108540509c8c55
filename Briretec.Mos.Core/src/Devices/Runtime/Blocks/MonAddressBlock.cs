using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Exceptions;
using Briretec.Mos.Core.Utils;
using MoreLinq.Extensions;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Base address block, containing addresses to be polled from a device
    /// </summary>
    /// <typeparam name="TDriverBundle">Drivers required for polling the device</typeparam>
    /// <typeparam name="TDevice">The address block end device type</typeparam>
    /// <typeparam name="TBaseAddress">The address type of a block</typeparam>
    /// <typeparam name="TChunkArgs">The chunk creation args type</typeparam>
    /// <typeparam name="TOrdinal">The ordinal value type within a block</typeparam>
    public abstract class MonAddressBlock<TDriverBundle, TDevice, TBaseAddress, TChunkArgs, TOrdinal> : IMonAddressBlock<TDriverBundle, TDevice, TBaseAddress, TChunkArgs, TOrdinal>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
        where TChunkArgs: MonChunkCreationArgs<TBaseAddress>
    {
        /// <summary>
        /// Shared between a read failure and the next success. It suppresses repeated warnings
        /// until a read succeeds again.
        /// </summary>
        private bool _hasSlaveError;

        /// <summary>
        /// Stores the list of addresses sequentially. Do not modify the values via this dictionary, because the TagsCount property needs to be kept sorted.
        /// </summary>
        private MonAddressDictionary<TBaseAddress> _addresses;

        /// <summary>
        /// May return null. UnderlyingRead passes null through, and it is then not counted as a
        /// good response.
        /// </summary>
        [CanBeNull]
        protected abstract MonAddressDataSetCollection UnderlyingReadCore(MonBlockUnderlyingReadArgs<TDevice, TDriverBundle> args);
        public abstract bool CanBeAdded(TBaseAddress address);
        public abstract string GetDebugText(int blockIndex);
        protected abstract TOrdinal GetOrdinalValue();

        protected virtual void InitializeInstanceCore(TChunkArgs args)
        {
        }

        public void InitializeInstance(TChunkArgs args)
        {
            // The dictionary must exist before TagsCount and the ordinal are set. GetOrdinalValue
            // may read the addresses.
            _addresses = new MonAddressDictionary<TBaseAddress>(args.InitialAddresses, args.InitialInfos, args.AddressComparer);
            // Starts from the number of initial addresses, which counts one tag per address even
            // if an info carries several tags.
            TagsCount = args.InitialAddresses.Length;
            InitializeInstanceCore(args);
            // The ordinal is computed last, after InitializeInstanceCore, so subclass state set
            // there can take part.
            OrdinalValue = GetOrdinalValue();
        }
        
        public MonAddressDataSetCollection UnderlyingRead(MonBlockUnderlyingReadArgs<TDevice, TDriverBundle> args)
        {
            MonAddressDataSetCollection results;
            bool keepLast;
            try
            {
                // Only MonBlockReadException is caught. Any other exception reaches the caller
                // without touching the counters or the error flag.
                results = UnderlyingReadCore(args);

                // A successful call clears the flag, even when it returns nothing, so the next
                // failure is logged again.
                _hasSlaveError = false;

                // An empty or null result is neither a good nor a bad response.
                if (results?.Any() == true)
                {
                    args.Device.IncreaseGoodResponses();
                }

            }
            catch (MonBlockReadException ex)
            {
                // Every failure is counted, but only the first of a run is logged.
                args.Device.IncreaseBadResponses();

                // Log the error when it occurs, but skip further similar error occurrences
                if (_hasSlaveError == false)
                {
                    args.Device.Log(args.Device, ex.Message, MonLogEventType.Warning);
                    _hasSlaveError = true;
                }

                // Decided once per failure and applied to every address, so all values in the
                // block share one keep-last behaviour.
                keepLast = MonMosUtils.TranslateToKeepValue(args.DevicePrototype, ex.Status);


                // On failure, each address gets a status-only value. Consumers still get one entry
                // per address, carrying the error status and time.
                results = new MonAddressDataSetCollection(Addresses.Count);

                Addresses.ForEach(p =>
                {
                    var addr = p.Key;
                    var valueData = p.Value;

                    var rawValueData = MonRawValueState.CreateWithoutValue(addr.DataType, ex.Status, ex.UtcTime, ex.InnerException, keepLast);
                    results.Add(new MonAddressDataSet(addr, rawValueData, valueData));
                });
            }
            return results;
        }

        /// <summary>
        /// Virtual so that blocks keeping extra lookup state can override it.
        /// </summary>
        public virtual bool TryGetInfo(TBaseAddress address, out MonBlockAddressInfo info)
        {
            return _addresses.TryGetValue(address, out info);
        }

        /// <summary>
        /// Interceptor called before adding the address to the block
        /// </summary>
        /// <param name="args">Args - device, address, tag, info</param>
        protected virtual void BeforeAddAddressInterceptor(MonDispatcherChangedArgs<TDevice, TBaseAddress> args)
		{
            
        }

        /// <summary>
        /// Interceptor called after adding the address to the block
        /// </summary>
        /// <param name="args">Args - device, address, tag, info</param>
        protected virtual void AfterAddAddressInterceptor(MonDispatcherChangedArgs<TDevice, TBaseAddress> args)
        {

        }

        /// <summary>
        /// Interceptor called before removing the address from the block
        /// </summary>
        /// <param name="args">Args - device, address, tag, info</param>
        protected virtual void BeforeRemoveAddressInterceptor(MonDispatcherChangedArgs<TDevice, TBaseAddress> args)
        {

        }

        /// <summary>
        /// Interceptor called after removing the address from the block
        /// </summary>
        /// <param name="args">Args - device, address, tag, info</param>
        protected virtual void AfterRemoveAddressInterceptor(MonDispatcherChangedArgs<TDevice, TBaseAddress> args)
        {

        }

        /// <summary>
        /// Adds an address into the block
        /// </summary>
        /// <param name="args">Args - device, address, tag, info</param>
        public void AddAddress(MonDispatcherAddArgs<TDevice, TBaseAddress> args)
        {
            var addr = args.Address;
	        
			// The interceptor runs before the dictionary changes, so it sees the block as it was
			// before the tag is added.
			BeforeAddAddressInterceptor(args);

            // An existing address gains another tag instead of a second entry, so TagsCount can be
            // greater than the number of addresses.
            if (_addresses.TryGetValue(addr, out MonBlockAddressInfo value))
            {
                value.Tags.Add(args.Tag);
            }
            else
            {
                _addresses.Add(addr, new MonBlockAddressInfo(args.Tag, args.Info));
            }

            // Counted once per call, even when the same tag is added twice to an existing address.
            TagsCount++;

            AfterAddAddressInterceptor(args);
        }

        /// <summary>
        /// Removes an address from the block
        /// </summary>
        /// <param name="args">Args - device, address, tag, info</param>
        public void RemoveAddress(MonDispatcherRemoveArgs<TDevice, TBaseAddress> args)
        {
            // The interceptors run only when the address exists. An unknown address only raises
            // the initialization flag.
            var addr = args.Address;
	        
            // 1. Where does it exist in device
            if (_addresses.TryGetValue(addr, out MonBlockAddressInfo info))
            {
                BeforeRemoveAddressInterceptor(args);

                // 2. Where in address infos - currently - observers are not handled
                if (info.Tags.Remove(args.Tag))
                {
                    // The count drops only if the tag was really present, so removing an unknown
                    // tag leaves it unchanged.
                    TagsCount--;
                }

                // The address entry is dropped once NumberOfAddresses on its info reaches zero.
                if (info.NumberOfAddresses == 0)
                {
                    _addresses.Remove(addr);
                }

                AfterRemoveAddressInterceptor(args);
            }
            // Indicate that address was not found during initialization
            else
            {
                // The flag is turned on to signal that this address was not found in the block.
                args.InitializationFlag.TurnOn();
            }
        }

        /// <summary>
        /// Reset Value Each time a device reconnect
        /// </summary>
        /// <param name="reason"></param>
        public virtual void ResetBeforeConnection(MonRuntimeValueStatus reason)
        {
            //No Op
        }

        /// <summary>
        /// Accessor for private addresses dictionary
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<IMonDataAddressPrototype, MonBlockAddressInfo>> GetAddresses() =>
            _addresses.Select(x => new KeyValuePair<IMonDataAddressPrototype, MonBlockAddressInfo>(x.Key, x.Value)).ToList();

        /// <summary>
        /// Gets the addresses as an immutable dictionary
        /// </summary>
        public IMonOrderedDictionary<TBaseAddress, MonBlockAddressInfo> Addresses => _addresses;

        /// <summary>
        /// Indicates the block is empty or not
        /// </summary>
        public bool IsEmpty => _addresses.Count == 0;

        /// <summary>
        /// True between a read failure and the next successful read.
        /// </summary>
        public bool HasSlaveError => _hasSlaveError;

        /// <summary>
        /// Reflects total number of tags containing the addresses
        /// </summary>
        public int TagsCount { get; private set; }

        /// <summary>
        /// Set once in InitializeInstance and not updated by AddAddress or RemoveAddress.
        /// </summary>
        public TOrdinal OrdinalValue { get; private set; }
    }
}
