/*
 * Defines the shared base for requester obtainers that read connector addresses in bulk through
 * polling groups, plus a small per-address progress handle. The base fixes several choices:
 * polling groups are built for the owner, unsolicited values are refused, and bulk read is the
 * only capability. Address keys come from each prototype, and ordering uses the default key
 * comparer and the common connector address comparer. The aggregation limit comes from the
 * device's MaxCountToRead, and subclasses may override it.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Collections;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonConnectorAddressHandle
    {
        /// <summary>
        /// Puts the handle back to its initial state: not completed, index zero, no last value.
        /// This lets the same handle be used for a new pass.
        /// </summary>
        public void Reset()
        {
            IsCompleted = false;
            CurrentIndex = 0;
            LastValue = null;
        }

        public bool IsCompleted { get; set; }
        
        public int CurrentIndex { get; set; }
        
        public MonRawValueState LastValue { get; set; }
    }

    public abstract class
        MonRequesterDataObtainer<TDevice> : MonAggregatedCountObtainer<MonDbConnectorDriverBase, TDevice,
                IMonConnectorAddressPrototype,
                MonConnectorAddressKey, MonRequesterPollingGroup<TDevice, IMonConnectorAddressPrototype>>,
            IMonColumnarDataObtainer
        where TDevice : IMonAbstractRequesterPrototype
    {
        protected MonRequesterDataObtainer(uint updateRate, MonAggregatedCount constraint,
            IMonRuntimeBlockDevice owner) : base(updateRate, constraint, owner)
        {
        }

        protected sealed override MonRequesterPollingGroup<TDevice, IMonConnectorAddressPrototype> GetGroupInstance()
        {
            return new(Owner);
        }

        protected sealed override void GetUnsolicitedValues(MonDbConnectorDriverBase driver, TDevice device,
            IList<MonAddressValueSetCollection> data)
        {
            // Requester devices are polled only, so requests for unsolicited values throw.
            throw new NotSupportedException();
        }
        
        protected sealed override MonObtainCapabilities GetObtainCapabilities(TDevice device)
        {
            return MonObtainCapabilities.BulkReadSupport;
        }

        /// <summary>
        /// Unlike the surrounding members, this is not sealed, so a subclass can replace the
        /// per-device read limit.
        /// </summary>
        protected override MonAggregatedCount GetAggregationConstraint(TDevice device)
        {
            return new(device.MaxCountToRead());
        }
        
        protected sealed override MonConnectorAddressKey GetAddressKey(IMonConnectorAddressPrototype prototype)
        {
            return prototype.GetAddressKey();
        }

        protected sealed override IComparer<MonConnectorAddressKey> KeyComparer => Comparer<MonConnectorAddressKey>.Default;

        protected sealed override IComparer<IMonConnectorAddressPrototype> Comparer =>
            MonCommonConnectorAddressComparer.Instance;
    }
}
