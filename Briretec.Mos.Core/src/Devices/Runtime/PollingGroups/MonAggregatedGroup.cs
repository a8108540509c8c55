using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    /// <summary>
    /// A polling group whose addresses are counted by key into an aggregate that may not exceed the
    /// constraint of the group. Addresses that share a key count once; an address joins the group
    /// only while the aggregate with its key stays within the constraint.
    /// </summary>
    public abstract class MonAggregatedGroup<TDriver, TDevice, TBaseAddress, TAddressKey, TAggregatedValue> :
        MonPollingGroup<TDriver, TDevice, TBaseAddress, MonAggregatedGroupOptions<TBaseAddress, TAddressKey, TAggregatedValue>, int>,
        IMonAggregatedGroup<TDriver, TDevice, TBaseAddress, TAddressKey, TAggregatedValue>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
    {
        private MonAggregatedGroupOptions<TBaseAddress, TAddressKey, TAggregatedValue> _options;

        /// <summary>
        /// Number of addresses of the group per key; a key leaves the aggregate with its last
        /// address.
        /// </summary>
        private Dictionary<TAddressKey, int> _keys;

        protected MonAggregatedGroup(IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override void InitializeCore(MonAggregatedGroupOptions<TBaseAddress, TAddressKey, TAggregatedValue> options)
        {
            base.InitializeCore(options);

            _options = options;
            Constraint = options.Constraint;
            _keys = new Dictionary<TAddressKey, int>(new MonKeyEqualityComparer(options.KeyComparer));
            Aggregate = options.Seed;

            foreach (var address in Addresses.Keys)
            {
                AddKey(options.TranslateAddressToKey(address));
            }
        }

        protected override int CreateGroupKey()
        {
            return _options.GroupKey;
        }

        /// <summary>
        /// An address whose key the group already holds always fits; a new key fits while the
        /// aggregate with it does not exceed the constraint.
        /// </summary>
        public override bool CanBeAttached(TBaseAddress address)
        {
            var key = _options.TranslateAddressToKey(address);
            if (_keys.ContainsKey(key))
            {
                return true;
            }

            var aggregate = _options.Add(Aggregate, _options.Compute(key));
            return !_options.IsExceed(aggregate, Constraint);
        }

        protected override void AfterAttachInterceptor(MonObtainerModifyInfo<TBaseAddress> attachInfo)
        {
            base.AfterAttachInterceptor(attachInfo);

            // The key is counted once per address, so a further tag on a known address changes
            // nothing.
            if (attachInfo is MonObtainerAttach<TBaseAddress> attach && TryGetInfo(attach.Address, out var info) && info.TagCount == 1)
            {
                AddKey(_options.TranslateAddressToKey(attach.Address));
            }
        }

        protected override void AfterDetachInterceptor(MonObtainerModifyInfo<TBaseAddress> args)
        {
            base.AfterDetachInterceptor(args);

            // The address has left the group with its last tag.
            if (!TryGetInfo(args.Address, out _))
            {
                RemoveKey(_options.TranslateAddressToKey(args.Address));
            }
        }

        /// <summary>
        /// Limit of the aggregate of this group.
        /// </summary>
        public TAggregatedValue Constraint { get; private set; }

        /// <summary>
        /// Current aggregate of the keys of this group.
        /// </summary>
        public TAggregatedValue Aggregate { get; private set; }

        /// <summary>
        /// The distinct keys of the addresses of this group.
        /// </summary>
        public IEnumerable<TAddressKey> Keys => _keys.Keys.ToArray();

        private void AddKey(TAddressKey key)
        {
            if (_keys.TryGetValue(key, out var count))
            {
                _keys[key] = count + 1;
            }
            else
            {
                _keys.Add(key, 1);
                Aggregate = _options.Add(Aggregate, _options.Compute(key));
            }
        }

        private void RemoveKey(TAddressKey key)
        {
            if (!_keys.TryGetValue(key, out var count))
            {
                return;
            }

            if (count > 1)
            {
                _keys[key] = count - 1;
            }
            else
            {
                _keys.Remove(key);
                Aggregate = _options.Subtract(Aggregate, _options.Compute(key));
            }
        }

        /// <summary>
        /// Keys are the same when the key comparer of the options finds them equal.
        /// </summary>
        private sealed class MonKeyEqualityComparer : IEqualityComparer<TAddressKey>
        {
            private readonly IComparer<TAddressKey> _comparer;

            public MonKeyEqualityComparer(IComparer<TAddressKey> comparer)
            {
                _comparer = comparer;
            }

            public bool Equals(TAddressKey x, TAddressKey y) => _comparer.Compare(x, y) == 0;

            // The comparer gives no hash, so all keys share one bucket and equality decides.
            public int GetHashCode(TAddressKey obj) => 0;
        }
    }
}
