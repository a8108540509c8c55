using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Utils;
using MoreLinq;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Represent a base class for all device-specific controllers
    /// reading data in a block mode (with multiple data address at a time).
    /// </summary>
    /// <typeparam name="TDriverBundle">
    /// Type of the driver bundle.
    /// </typeparam>
    /// <typeparam name="TDevice">
    /// Type of the device.
    /// </typeparam>
    /// <typeparam name="TBaseAddress">
    /// Type of base data address per each protocol.
    /// </typeparam>
    /// <typeparam name="TScan">
    /// Type of type <see cref="MonScanInfo{TDriverBundle,TDevice}"/>.
    /// </typeparam>
    /// <typeparam name="TChunk">
    /// Type of chunk of data.
    /// </typeparam>
    /// <typeparam name="TChunkArgs">
    /// Type of chunk arguments.
    /// </typeparam>
    /// <typeparam name="TOrdinal">
    /// Type of addresses ordinal key.
    /// </typeparam>
    public abstract class MonBlockController<TDriverBundle, TDevice, TBaseAddress, TScan, TChunk, TChunkArgs, TOrdinal> :
        MonDeviceController
            <TDriverBundle, TDevice, TBaseAddress, IMonRuntimeBlockDevice, TScan>, IMonChunkInterrogator
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
        where TScan : MonScanInfo<TDriverBundle, TDevice>
        where TChunk : IMonAddressBlock<TDriverBundle, TDevice, TBaseAddress, TChunkArgs, TOrdinal>
        where TChunkArgs : MonChunkCreationArgs<TBaseAddress>
    {
        /// <summary>
        /// Walks _blocks in order during polling; it must be recreated whenever _blocks is
        /// replaced, or it would keep iterating the old set.
        /// </summary>
        private IEnumerator<TChunk> _enumerator;
        private MonReadOnlyOrderedBatchedItems<TOrdinal, TChunk> _blocks;
        /// <summary>
        /// Milliseconds spent reading blocks in the current pass; it is folded into the maximum
        /// polling duration when the pass ends.
        /// </summary>
        private long _durationAccum;
        /// <summary>
        /// Tracks the block position in the pass; reset together with the enumerator.
        /// </summary>
        private int _currentIndex;
        private long _lastReadTimeStamp;
        private bool _isBusy;

        /// <summary>
        /// Initializes the base type instance with specified
        /// rate, owner, and connection.
        /// </summary>
        /// <param name="updateRate">
        /// Scan rate.
        /// </param>
        /// <param name="owner">
        /// Instance of owner device.
        /// </param>
        protected MonBlockController(uint updateRate, IMonRuntimeBlockDevice owner)
            : base(updateRate, owner)
        {
        }

        /// <summary>
        /// The first block that accepts the address takes it; when none does, the initialization
        /// flag asks for the block layout to be rebuilt.
        /// </summary>
        protected override void AddTagInterceptor(MonDispatcherAddArgs<TDevice, TBaseAddress> args)
        {
            var result = _blocks.FirstOrDefault(x => x.CanBeAdded(args.Address));
            if (result != null)
            {
                result.AddAddress(args);
            }
            else
            {
                args.InitializationFlag.TurnOn();
            }
        }

        protected override void RemoveTagInterceptor(MonDispatcherRemoveArgs<TDevice, TBaseAddress> args)
        {
            // Finds the block holding the address; the info from TryGetInfo is not used.
            var result = _blocks.FirstOrDefault(x => x.TryGetInfo(args.Address, out var info));
            if (result != null)
            {
                result.RemoveAddress(args);
                // An emptied block, or an address not found in any block, requests a rebuild
                // instead of leaving a stale block.
                if (result.IsEmpty)
                {
                    args.InitializationFlag.TurnOn();
                }
            }
            else
            {
                args.InitializationFlag.TurnOn();
            }
        }

        protected override void BuildCore(MonDispatcherPrepareArgs<TDevice, TDriverBundle> args)
        {
            // Blocks are generated before the old enumerator is disposed, so a cancellation thrown
            // here leaves the previous layout and enumerator usable.
            var groups = GenerateBlocks(args.CancellationToken);
            _enumerator?.Dispose();
            _blocks = new MonReadOnlyOrderedBatchedItems<TOrdinal, TChunk>(x => x.OrdinalValue, ChunkComparer, groups);
            _enumerator = _blocks.GetEnumerator();
        }

        protected override void ProcessingCore(MonControllerProcessingArgs<TDevice, TDriverBundle> pargs)
        {
            // The end of the enumeration, or a missing enumerator, ends the pass: the controller
            // is no longer busy and the maximum polling time is updated. For example, a stored 120
            // and a pass of 90 keep 120.
            if (!(_enumerator?.MoveNext() ?? false))
            {
                _isBusy = false;
                var prev = (long)Owner.MaxPollingDurationRSP.GetActualValue();
                Owner.MaxPollingDurationRSP.UpdateValue(System.Math.Max(prev, _durationAccum));
                _durationAccum = 0;
                return;
            }

            var sw = Stopwatch.StartNew();
            var current = _enumerator.Current;

            // A null block restarts the enumeration from the start without reading anything.
            if (current == null)
            {
                _enumerator.Reset();
                _currentIndex = 0;
                return;
            }

            var readArgs =
                new MonBlockUnderlyingReadArgs<TDevice, TDriverBundle>(pargs.Device, pargs.DevicePrototype,
                    pargs.DriverBundle, pargs.Channel, pargs.CancellationToken);
            var dataSet = current.UnderlyingRead(readArgs);
            AddDataSetIfNotNull(dataSet);

            sw.Stop();
            // Only read time is accumulated; time between calls is not counted.
            _durationAccum += sw.ElapsedMilliseconds;

            // When the read asks for the block to be repeated, the index stays put. The enumerator
            // is rewound to just before this block, so the next call reads it again.
            if (readArgs.RepeatBlock.Value)
            {
                _enumerator.Reset();
                for (var i = 0; i < _currentIndex; i++)
                {
                    _enumerator.MoveNext();
                }
                return;
            }

            _currentIndex++;
        }

        public override void Start(IMonRuntimeDeviceBase device, TDriverBundle driverBundle, CancellationToken cancellationToken)
        {
            // Start assumes Initialize or BuildCore has already created the enumerator.
            _enumerator.Reset();
            _currentIndex = 0;
            _isBusy = true;
            // Stamps the start time so IsReady waits a full update rate before the next pass.
            _lastReadTimeStamp = MonDateTimeUtils.UptimeMilliseconds;
        }

        public override void ResetBeforeConnection(MonRuntimeValueStatus reason)
        {
            base.ResetBeforeConnection(reason);
            // A zero timestamp makes IsReady true right away, so polling resumes as soon as the
            // connection is back.
            _lastReadTimeStamp = 0;
            _isBusy = false;
            Blocks.ForEach(x => x.ResetBeforeConnection(reason));
        }

        public override bool IsBusy => _isBusy;

        public override bool IsReady
        {
            get
            {
                // A zero update rate means this controller is never polled on schedule.
                if (UpdateRate == 0)
                {
                    return false;
                }
                return
                    MonDateTimeUtils.IsTimeTo(_lastReadTimeStamp,
                        UpdateRate) || _lastReadTimeStamp == 0;
            }
        }

        public sealed override bool IsToken(TBaseAddress address, uint tagUpdateRate)
        {
            // The derived check may turn the signal off; the address is accepted only if it stays
            // on and the rate matches, unless the rate is ignored.
            var result = new MonImmutableTrue();
            CheckIsTokenCore(address, result);

            return (IgnoreUpdateRate || UpdateRate == tagUpdateRate) && result.Value;
        }

        /// <summary>
        /// Gets a chunk of instance currently used by this controller.
        /// </summary>
        public IEnumerable<IMonAddressBlockBase> GetChunks()
        {
            // Returns a snapshot array, so callers never enumerate _blocks while it is being
            // rebuilt.
            return _blocks.Cast<IMonAddressBlockBase>().ToArray();
        }

        /// <summary>
        /// Gets a set of chunks of data for this instance
        /// of controller.
        /// </summary>
        protected abstract System.Collections.Generic.IEnumerable<TChunk>
            GenerateBlocks(CancellationToken cancellationToken);

        protected abstract void CheckIsTokenCore(TBaseAddress address, MonImmutableTrue signal);

        /// <summary>
        /// Gets a new instance of block.
        /// </summary>
        protected abstract TChunk GetChunkInstance();

        /// <summary>
        /// Creates a chunk of data from the specified arguments.
        /// </summary>
        /// <param name="args">
        /// Instance of data-dependant chunk creation arguments.
        /// </param>
        protected TChunk
            CreateChunk(TChunkArgs args)
        {
            // Each chunk is initialized from its creation args before it is handed to the block
            // list.
            var result = GetChunkInstance();
            result.InitializeInstance(args);
            return result;
        }

        public override void Initialize()
        {
            base.Initialize();
            _enumerator?.Dispose();
            // Starts with an empty ordered block set; BuildCore fills it later.
            _blocks = new MonReadOnlyOrderedBatchedItems<TOrdinal, TChunk>(x => x.OrdinalValue, ChunkComparer);
            _enumerator = _blocks.GetEnumerator();
        }

        /// <summary>
        /// Gets an ordered list of data blocks.
        /// </summary>
        public IMonOrderedKeyedItems<TOrdinal, TChunk> Blocks => _blocks;

        protected abstract System.Collections.Generic.IComparer<TOrdinal> ChunkComparer { get; }
    }
}
