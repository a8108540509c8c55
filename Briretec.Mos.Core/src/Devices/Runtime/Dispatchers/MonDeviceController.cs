/*
 * Keeps the map from device addresses to the tags that watch them, and moves raw values from the
 * device to those tags. AddTag and RemoveTag update the map and let the derived class signal,
 * through an initialization flag, that its layout needs rebuilding. PrepareIfRequired then
 * rebuilds the address validator, the valid-address list and the derived layout together. Values
 * collect in one buffer, fed by ProcessingCore through EnqueueValue or by ScanBundle, and
 * BeginProcessing takes them, groups them by address and hands each group to every tag of that
 * address.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
	public abstract class MonDeviceController<TDriverBundle, TDevice, TBaseAddress, TRuntimeDevice, TScan> : IMonDeviceController<TDriverBundle, TDevice, TBaseAddress, TRuntimeDevice, TScan>
		where TBaseAddress : IMonDataAddressPrototype
		where TDevice : IMonDevicePrototype
		where TRuntimeDevice : IMonRuntimeDeviceBase
		where TScan : MonScanInfo<TDriverBundle, TDevice>
	{
		/// <summary>
		/// Keyed by address equality. Each entry holds the tags for that address and its last
		/// update times.
		/// </summary>
		readonly Dictionary<TBaseAddress, MonDispatcherAddressInfo> _addressMaps = new Dictionary<TBaseAddress, MonDispatcherAddressInfo>();
		/// <summary>
		/// Fed by ProcessingCore, EnqueueValue and ScanBundle; emptied by BeginProcessing or
		/// EndProccess.
		/// </summary>
		readonly Queue<MonRawStateBundle> _valueBuffer = new Queue<MonRawStateBundle>();
		/// <summary>
		/// Once turned on, this stays on until PrepareIfRequired completes and swaps in a fresh
		/// instance, which is how a pending rebuild is cleared.
		/// </summary>
		MonImmutableTrue _initializationIsRequire = new MonImmutableTrue();
		protected MonDeviceController(uint updateRate, TRuntimeDevice owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException(nameof(owner));
			}
			Owner = owner;
			UpdateRate = updateRate;
		}
		protected abstract void AddTagInterceptor(MonDispatcherAddArgs args);
		protected abstract void RemoveTagInterceptor(MonDispatcherRemoveArgs args);
		public void AddTag(TBaseAddress address, IMonSomeTag tag)
		{
			if (address == null)
			{
				throw new ArgumentNullException(nameof(address));
			}

			if (tag == null)
			{
				throw new ArgumentNullException(nameof(tag));
			}
			MonDispatcherAddressInfo info;

			if (_addressMaps.ContainsKey(address))
			{
				info = _addressMaps[address];
			}
			else
			{
				// A new entry already holds the tag, so the tag is not added to Tags again below.
				info = new MonDispatcherAddressInfo(address, new[] { tag }, UpdateRate);
			}

			var args = new MonDispatcherAddArgs(address, info);
			// The derived class sees the address before the map changes, so it still works with
			// the layout built before this tag.
			AddTagInterceptor(args);

			if (_addressMaps.ContainsKey(address))
			{
				info.Tags.Add(tag);
			}
			else
			{
				_addressMaps.Add(address, info);
				GenerateValidAddresses(true);
			}
			// A flag raised by the interceptor stays pending until the next PrepareIfRequired.
			if (args.InitializationFlag.Value)
			{
				_initializationIsRequire.TurnOn();
			}
		}
		public void RemoveTag(TBaseAddress address, IMonSomeTag tag)
		{
			if (address == null)
			{
				throw new ArgumentNullException(nameof(address));
			}

			if (tag == null)
			{
				throw new ArgumentNullException(nameof(tag));
			}
			var args = new MonDispatcherRemoveArgs(address);
			// The interceptor runs even for an unknown address, but the early return below then
			// skips its flag, so no rebuild is requested.
			RemoveTagInterceptor(args);

			if (!_addressMaps.ContainsKey(address))
				return;
			_addressMaps[address].Tags.Remove(tag);
			// An address leaves the map, and the valid list is rebuilt, only when its last tag is
			// gone.
			if (_addressMaps[address].Tags.Count == 0)
			{
				_addressMaps.Remove(address);
				GenerateValidAddresses(false);
			}

			if (args.InitializationFlag.Value)
			{
				_initializationIsRequire.TurnOn();
			}
		}
		public void InspectDevice(MonInspectDeviceArgs<TDevice> args)
		{
			InspectDeviceCore(args);
			// The derived check sets Prepare to request a rebuild; a clear result never cancels a
			// rebuild already pending.
			if (args.Prepare.Value)
			{
				_initializationIsRequire.TurnOn();
			}
		}
		protected abstract void InspectDeviceCore(MonInspectDeviceArgs<TDevice> args);
		public void PrepareIfRequired(MonDispatcherPrepareArgs<TDevice> args)
		{
			if (_initializationIsRequire.Value)
			{
				// Order matters here. The validator must exist before the valid list is filtered,
				// and PrepareCore reads that list through ValidAddressesWithInfo.
				AddressValidationFunction = CreateAddressValidationFunction(args);
				GenerateValidAddresses(true);
				PrepareCore(args.СancellationToken);
				// Reached only if PrepareCore returns normally, so a cancelled or failed rebuild
				// stays pending and is retried on the next call.
				_initializationIsRequire = new MonImmutableTrue();
			}
		}
		public bool InitializationIsRequired => _initializationIsRequire.Value;
		protected abstract void PrepareCore(CancellationToken сancellationToken);
		protected abstract Func<TBaseAddress, bool> CreateAddressValidationFunction(MonDispatcherPrepareArgs<TDevice> args);
		public abstract void Start(IMonRuntimeDeviceBase device, TDriverBundle driverBundle, CancellationToken cancellationToken);
		public void BeginProcessing(MonControllerProcessingArgs<TDevice, TDriverBundle> pargs)
		{
			ProcessingCore(pargs);
			// Takes the buffered values, including any queued by ScanBundle since the last call,
			// and reports through HasValues whether there were any.
			var values = _valueBuffer.DequeueAll();
			pargs.HasValues = values.Length != 0;
			// GroupBy keeps queue order inside each group, so every tag receives its address's
			// values in the order they were queued.
			var groups = values.GroupBy(x => x.Address).ToArray();
			// One chain runs across all addresses in this call, not just within one group.
			MonTagValueChangedQueuedTask previousTagTask = null;
			foreach (var group in groups)
			{
				var address = (TBaseAddress)group.Key;
				// Values for addresses that are no longer mapped are dropped.
				if (_addressMaps.ContainsKey(address))
				{
					var infoMap = _addressMaps[address];
					var args = new MonTagValueChangedArgs(address, infoMap.AddressHashCode, group.Select(x => x.RawState).ToArray(), MonSourceValuesOrder.Unspecified);
					foreach (var tag in infoMap.Tags)
					{
						infoMap.LastTimeUtc = args.LastValue.UtcTime;
						infoMap.LastTimestamp = MonDateTimeUtils.UptimeMilliseconds;
						// Each update waits for the previous one, so the tags are updated in order.
						previousTagTask = tag.UpdateState(Owner, args, previousTagTask);
					}
				}
			}
		}
		protected abstract void ProcessingCore(MonControllerProcessingArgs<TDevice, TDriverBundle> pargs);
		public void Reset()
		{
			ResetCore();
		}
		protected abstract void ResetCore();

		public uint UpdateRate { get; }
		/// <summary>
		/// Virtual, so a derived controller can redefine what counts as empty; here, no mapped
		/// addresses.
		/// </summary>
		public virtual bool IsEmpty => _addressMaps.Count == 0;
		public void ScanBundle(TScan info)
		{
			// A controller with rate 0 ignores scans, just as the block controller never becomes
			// ready at that rate.
			if (UpdateRate == 0)
			{
				return;
			}
			var rawStates = ScanValues(info);
			foreach (var bundle in rawStates)
			{
				_valueBuffer.Enqueue(bundle);
			}
		}
		protected abstract MonRawStateBundle[] ScanValues(TScan info);

		protected virtual void AddressMapChangedHandler(MonAddressMapChangedArgs args)
		{
		}
		void GenerateValidAddresses(bool adding)
		{
			var validAddresses = new List<Tuple<TBaseAddress, MonDispatcherAddressInfo>>();

			foreach (var addressDict in _addressMaps)
			{
				// Before the first PrepareIfRequired there is no validator, so every mapped
				// address counts as valid.
				if (AddressValidationFunction == null || AddressValidationFunction(addressDict.Key))
				{
					validAddresses.Add(new Tuple<TBaseAddress, MonDispatcherAddressInfo>(addressDict.Key, addressDict.Value));
				}
			}
			_validAddresses = validAddresses.Select(x => x.Item1).ToArray();
			_validAddressesWithInfo = validAddresses.ToArray();
			// Both arrays are replaced rather than changed in place, so arrays read earlier
			// through ValidAddresses keep their old contents.
			AddressMapChangedHandler(new MonAddressMapChangedArgs(adding, _validAddresses));
		}

		public abstract bool IsBusy { get; }
		public abstract bool IsReady { get; }
		public void EndProccess()
		{
			// Drops any values that BeginProcessing has not yet taken.
			_valueBuffer.Clear();
		}
		protected void EnqueueValue(MonRawStateBundle tuple)
		{
			_valueBuffer.Enqueue(tuple);
		}
		public abstract bool IsToken(TBaseAddress address, uint tagUpdateRate);
		protected Func<TBaseAddress, bool> AddressValidationFunction { get; private set; }
		public Tuple<TBaseAddress, MonDispatcherAddressInfo>[] ValidAddressesWithInfo => _validAddressesWithInfo;
		Tuple<TBaseAddress, MonDispatcherAddressInfo>[] _validAddressesWithInfo = new Tuple<TBaseAddress, MonDispatcherAddressInfo>[0];
		public TBaseAddress[] ValidAddresses => _validAddresses;
		TBaseAddress[] _validAddresses = new TBaseAddress[0];
		public TRuntimeDevice Owner { get; }
		/// <summary>
		/// Passed to AddressMapChangedHandler after each rebuild of the valid list. IsAdding is
		/// false only when the rebuild followed removal of an address's last tag.
		/// </summary>
		public sealed class MonAddressMapChangedArgs
		{
			public MonAddressMapChangedArgs(bool isAdding, TBaseAddress[] validAddresses)
			{
				IsAdding = isAdding;
				ValidAddresses = validAddresses;
			}

			public bool IsAdding { get; private set; }
			public TBaseAddress[] ValidAddresses { get; private set; }
		}
	}
	/// <summary>
	/// Bundles the cancellation token, driver bundle and device prototype that ScanBundle hands to
	/// ScanValues.
	/// </summary>
	public class MonScanInfo<TDriverBundle, TPrototype> where TPrototype : IMonDevicePrototype
	{
		public MonScanInfo(CancellationToken cancellationToken, TDriverBundle bundle, TPrototype device)
		{
			CancellationToken = cancellationToken;
			Bundle = bundle;
			Device = device;
		}

		public CancellationToken CancellationToken { get; private set; }
		public TDriverBundle Bundle { get; private set; }
		public TPrototype Device { get; private set; }
	}
}
