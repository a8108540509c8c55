/*
 * Acts as an in-memory variable space for requester devices instead of polling a driver. Attaching
 * an address counts a shared entry keyed by its Ident. Only the first attach sets the entry's
 * default value and qualifier. Detaching decrements the count or removes the entry. TryGetVariable
 * hands out the live entry, and MonVariableWriteService stores written values into it. Unsolicited
 * reads and polling groups throw NotSupportedException.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonVariableObtainer : MonNoneAggregatedObtainer<MonDbConnectorDriverBase, IMonAbstractRequesterPrototype, IMonVariableAddressPrototype, MonConnectorAddressKey, MonVariablePollingGroup>, IMonVariableObtainer
    {
        /// <summary>
        /// Counts attaches per Ident, so several addresses naming the same variable share one
        /// entry.
        /// </summary>
        private readonly MonCountingHashSet<MonVariableInfo> _cache = new MonCountingHashSet<MonVariableInfo>();

        public MonVariableObtainer(IMonRuntimeBlockDevice owner)
            : base(0u, owner)
        {
        }

        protected override void GetUnsolicitedValues(MonDbConnectorDriverBase driver, IMonAbstractRequesterPrototype device, IList<MonAddressValueSetCollection> data)
        {
            throw new NotSupportedException();
        }
        protected override void CanBeAttachedCore(IMonVariableAddressPrototype address, MonImmutableTrue signal)
        {
            // Every variable address is accepted for attachment.
            signal.TurnOn();
        }
        protected override void AfterAttachInterceptor(MonObtainerAttach<IMonVariableAddressPrototype> info)
        {
            base.AfterAttachInterceptor(info);

            var hashKey = new MonVariableInfo(info.Address.Ident);

            // The third tuple element is discarded; only the entry and the "added" flag are used.
            var (hash, isAdded, _) = _cache.AddOrIncrement(hashKey);

            // Later attaches of the same Ident keep the current value and qualifier. If two
            // addresses "x" are attached, the first creates the entry with the default value and
            // the second only raises the count.
            if (isAdded)
            {
                hash.Value = info.Address.DataType.GetDefaultValue();
                hash.Qualifier = info.Address.Qualifier;
            }
        }
        protected override void AfterDetachInterceptor(MonObtainerDetach<IMonVariableAddressPrototype> info)
        {
            base.AfterDetachInterceptor(info);

            // The key is built from the Ident in the same way as on attach, so it locates the
            // shared entry. The entry is dropped only once every attach of that Ident has been
            // detached.
            var hash = new MonVariableInfo(info.Address.Ident);

            _cache.RemoveOrDecrement(hash);
        }

        protected override bool RespectInterval
        {
            get
            {
                return false;
            }
        }
        protected override MonUpdateStatusLevel UpdateStatusMinimalLevel
        {
            get
            {
                return MonUpdateStatusLevel.Success;
            }
        }

        protected override MonObtainCapabilities GetObtainCapabilities(IMonAbstractRequesterPrototype device)
        {
            return MonObtainCapabilities.None;
        }

        protected override MonConnectorAddressKey GetAddressKey(IMonVariableAddressPrototype prototype)
        {
            return prototype.GetAddressKey();
        }
        protected override MonSourceValuesOrder GetOriginValuesOrder(IMonAbstractRequesterPrototype prototype)
        {
            return MonSourceValuesOrder.Requested;
        }
        protected override IComparer<IMonVariableAddressPrototype> Comparer
        {
            get
            {
                return MonVariableAddressComparer.Instance;
            }
        }
        protected override IComparer<MonConnectorAddressKey> KeyComparer
        {
            get
            {
                return Comparer<MonConnectorAddressKey>.Default;
            }
        }

        protected override MonVariablePollingGroup GetGroupInstance()
        {
            throw new NotSupportedException();
        }

        public override int Order
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// On a hit, this returns the shared entry itself. Setting its Value changes what every
        /// address with that name reads. On a miss, it returns false with info set to null.
        /// </summary>
        public bool TryGetVariable(String name, out MonVariableInfo info)
        {
            MonVariableInfo hashKey = new MonVariableInfo(name);

            if (_cache.TryGetValue(hashKey, out info))
            {
                return true;
            }

            info = null;

            return false;
        }
    }
}
