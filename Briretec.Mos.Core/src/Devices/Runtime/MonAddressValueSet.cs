/*
 * Collects the raw value states read for one data address, together with that address's obtainer
 * info, and pushes them to every tag linked to the address. A set is built from one value or many,
 * and from either polling info, which is reduced to its AddressInfo, or obtainer info directly.
 * MonAddressValueSetCollection is a plain list of sets, while the keyed collection merges values
 * per address so that repeated reads of one address land in a single set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonAddressValueSet
    {
        #region ctor

        /// <summary>
        /// The single value is wrapped in a one-element array before the main constructor runs.
        /// info.AddressInfo is read before any check here, so a null info throws
        /// NullReferenceException.
        /// </summary>
        public MonAddressValueSet(
            [NotNull] IMonDataAddressPrototype address,
            [NotNull] MonRawValueState ovs,
            [NotNull] MonPollingAddressInfo info)
            : this(address, new[] {ovs}, info.AddressInfo)
        {
            if ( ovs == null ) throw new ArgumentNullException(nameof(ovs));
        }

        public MonAddressValueSet(
            [NotNull] IMonDataAddressPrototype address,
            [NotNull] IEnumerable<MonRawValueState> values,
            [NotNull] MonPollingAddressInfo info)
            : this(address, values, info.AddressInfo)
        {
            if ( values == null ) throw new ArgumentNullException(nameof(values));
        }

        public MonAddressValueSet(
            [NotNull] IMonDataAddressPrototype address,
            [NotNull] MonRawValueState ovs,
            [NotNull] MonObtainerAddressInfo info)
            : this(address, new[] {ovs}, info)
        {
            if ( ovs == null ) throw new ArgumentNullException(nameof(ovs));
        }

        /// <summary>
        /// All other constructors end here. The values are copied into a new list, so later changes
        /// to the caller's sequence do not reach this set, while appends made through Values do.
        /// </summary>
        public MonAddressValueSet(
            [NotNull] IMonDataAddressPrototype address,
            [NotNull] IEnumerable<MonRawValueState> values,
            [NotNull] MonObtainerAddressInfo info)
        {
            if ( values == null ) throw new ArgumentNullException(nameof(values));
            _info = info ?? throw new ArgumentNullException(nameof(info));
            Address = address ?? throw new ArgumentNullException(nameof(address));
            Values = new List<MonRawValueState>(values);
        }

        #endregion

        #region Methods

        /// <summary>
        /// One argument object, holding a read-only view of Values, is shared by all tags, and
        /// waitBeforeRun goes unchanged to each. Only the last tag's task is returned: with three
        /// tags, UpdateState runs three times and the third result comes back. With no tags, the
        /// result is null and the info timestamps stay untouched.
        /// </summary>
        public MonTagValueChangedQueuedTask? UpdateValues(
            IMonRuntimeDeviceBase target,
            MonSourceValuesOrder sourceOrder,
            [CanBeNull] MonTagValueChangedQueuedTask? waitBeforeRun)
        {
            var args = new MonTagValueChangedArgs(Address, _info.AddressHash, Values.AsReadOnly(), sourceOrder);
            MonTagValueChangedQueuedTask? result = null;
            foreach ( IMonSomeTag tag in _info.Tags )
            {
                // Both timestamps are rewritten on each pass with the same values, taken from the
                // last raw value and from the uptime clock.
                _info.LastTimeUtc = args.LastValue.UtcTime;
                _info.LastTimestamp = MonDateTimeUtils.UptimeMilliseconds;
                result = tag.UpdateState(target, args, waitBeforeRun);
            }

            return result;
        }

        #endregion

        #region Properties

        private readonly MonObtainerAddressInfo _info;

        public IMonDataAddressPrototype Address { get; }

        public List<MonRawValueState> Values { get; }

        #endregion
    }

    public class MonAddressValueSetCollection : List<MonAddressValueSet>
    {
        #region ctor

        public MonAddressValueSetCollection()
        {
        }

        public MonAddressValueSetCollection(int capacity)
            : base(capacity)
        {
        }

        public MonAddressValueSetCollection(IEnumerable<MonAddressValueSet> items)
            : base(items)
        {
        }

        #endregion
    }

    /// <summary>
    /// Keyed by each set's Address cast to TAddress, using the default equality of TAddress. Adding
    /// a second set with an equal address throws ArgumentException.
    /// </summary>
    public class MonAddressValueSetKeyedCollection<TAddress> :
        KeyedCollection<TAddress, MonAddressValueSet>
        where TAddress : IMonDataAddressPrototype
    {
        #region Overrides

        protected override TAddress GetKeyForItem(MonAddressValueSet item)
        {
            return (TAddress) item.Address;
        }

        #endregion

        #region Methods

        public void AddOrUpdate(TAddress address, MonRawValueState value, MonPollingAddressInfo info)
        {
            AddOrUpdate(address, value, info.AddressInfo);
        }

        /// <summary>
        /// A new address gets a fresh set holding this value and info. For a known address the
        /// value is appended and the info argument is ignored, so the set keeps the info it was
        /// created with. For example, two calls for one address give one set with two values.
        /// </summary>
        public void AddOrUpdate(TAddress address, MonRawValueState value, MonObtainerAddressInfo info)
        {
            if ( !TryGetValue(address, out var v))
            {
                v = new MonAddressValueSet(address, value, info);
                Add(v);
            }
            else
            {
                v.Values.Add(value);
            }
        }

        #endregion
    }
}
