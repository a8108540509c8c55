/*
 * Polls a device block by block. GenerateBlocks runs from PrepareCore when the base class requests
 * a rebuild, and it replaces the block array. Start rewinds to the first block and marks the
 * controller busy, and each ProcessingCore call then reads one block and queues its values for the
 * base class to publish. The call after the last block closes the cycle: it clears busy, stamps
 * the time that IsReady measures from, and raises MaxPollingDurationRSP if this cycle's summed
 * read time is larger. A tag whose address no block can take requests a rebuild instead of being
 * placed.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Utils;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
	public abstract class MonBlockController<TDriverBundle, TDevice, TBaseAddress, TScan> : MonDeviceController<TDriverBundle, TDevice, TBaseAddress, IMonRuntimeBlockDevice, TScan>
		where TBaseAddress : IMonDataAddressPrototype
		where TDevice : IMonDevicePrototype
		where TScan : MonScanInfo<TDriverBundle, TDevice>
	{
		/// <summary>
		/// Milliseconds spent in UnderlyingRead during the current cycle; zeroed when the cycle
		/// closes.
		/// </summary>
		long _durationAccum;
		MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>[] _blocks = new MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>[0];
		/// <summary>
		/// Index of the next block to read. With three blocks and no repeats, calls one to three
		/// read blocks 0, 1 and 2, and the fourth call closes the cycle.
		/// </summary>
		int _currentBlockIndex;
		long _lastReadTimeStamp;
		bool _isBusy;
		protected MonBlockController(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
		{
		}
		protected override void AddTagInterceptor(MonDispatcherAddArgs args)
		{
			// The first block whose range can take the address gets it. If no block can, the flag
			// makes the base class regenerate the blocks on its next PrepareIfRequired.
			var block = _blocks.FirstOrDefault(x => x.IsAddressHit((TBaseAddress)args.Address));
			if (block != null)
			{
				block.AddAddress(args);
			}
			else
			{
				args.InitializationFlag.TurnOn();
			}
		}
		protected override void RemoveTagInterceptor(MonDispatcherRemoveArgs args)
		{
			var block = _blocks.FirstOrDefault(x => x.ContainAddress((TBaseAddress)args.Address));
			if (block != null)
			{
				block.RemoveAddress(args);
				// A block left with no addresses goes away only through a rebuild, so one is
				// requested.
				if (block.IsEmpty)
				{
					args.InitializationFlag.TurnOn();
				}
			}
			else
			{
				args.InitializationFlag.TurnOn();
			}
		}

		protected abstract void CheckIsTokenCore(TBaseAddress address, MonImmutableTrue signal);
		protected override void PrepareCore(CancellationToken сancellationToken)
		{
			_blocks = GenerateBlocks(_blocks, сancellationToken);
		}
		protected abstract MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>[] GenerateBlocks(MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>[] prevBlocks, CancellationToken сancellationToken);
		protected override void ProcessingCore(MonControllerProcessingArgs<TDevice, TDriverBundle> pargs)
		{
			// With no blocks, the first call after Start goes straight to closing the cycle.
			if (_blocks.Any() && _currentBlockIndex < _blocks.Length)
			{
				var sw = Stopwatch.StartNew();
				var block = _blocks[_currentBlockIndex];
				var args = new MonBlockUnderlyingReadArgs<TDevice, TDriverBundle>(pargs.Device, pargs.DevicePrototype, pargs.DriverBundle, pargs.CancellationToken);
				var enumerable = block.UnderlyingRead(args);
				// Only the UnderlyingRead call is timed, not the loop below that queues its
				// results.
				sw.Stop();
				_durationAccum += sw.ElapsedMilliseconds;

				foreach (var item in enumerable)
				{
					EnqueueValue(item);
				}
				// The block can ask to be read again. The index stays put, so the next call
				// repeats the block and the cycle does not end yet.
				if (args.RepeatBlock.Value) return;

				_currentBlockIndex++;
			}
			else
			{
				_lastReadTimeStamp = MonDateTimeUtils.UptimeMilliseconds;
				_isBusy = false;
				var d = (long)Owner.MaxPollingDurationRSP.GetActualValue();
				// Keeps the largest cycle time seen: 40 ms stored and 55 ms now gives 55, while 30
				// ms now leaves 40.
				Owner.MaxPollingDurationRSP.UpdateValue(Math.Max(d, _durationAccum));
				_durationAccum = 0;
			}
		}
		public override void Start(IMonRuntimeDeviceBase device, TDriverBundle driverBundle, CancellationToken cancellationToken)
		{
			_currentBlockIndex = 0;
			_isBusy = true;
		}

		public override bool IsBusy => _isBusy;
		/// <summary>
		/// A rate of 0 is never ready. Otherwise readiness comes from MonDateTimeUtils.IsTimeTo,
		/// using the time stamp set when a cycle ends or on reset.
		/// </summary>
		public override bool IsReady => UpdateRate == 0 ? false : MonDateTimeUtils.IsTimeTo(_lastReadTimeStamp, UpdateRate);
		protected override void ResetCore()
		{
			_lastReadTimeStamp = MonDateTimeUtils.UptimeMilliseconds;
			_isBusy = false;
		}
		/// <summary>
		/// Claims an address only when the tag's rate equals this controller's rate and
		/// CheckIsTokenCore has turned the signal on. Being sealed, the rate test cannot be skipped
		/// by a derived class.
		/// </summary>
		public sealed override bool IsToken(TBaseAddress address, uint tagUpdateRate)
		{
			var signal = new MonImmutableTrue();
			CheckIsTokenCore(address, signal);

			return UpdateRate == tagUpdateRate && signal.Value;
		}
		/// <summary>
		/// Returns a copy, so callers cannot replace entries in the live array.
		/// </summary>
		public MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>[] Blocks => _blocks.ToArray();
	}
}
