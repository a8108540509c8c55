/*
 * Obtains REST data for columnar and path-based addresses and tracks which payload kinds are in
 * use. Counters per kind go up when an address is attached for the first time and down when it is
 * detached for the last time. HasCsv, HasJson and HasXml report whether any such address remains.
 * The count constraint is -1 and IsExceed always returns false, so aggregation never splits by
 * count.
 */
using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonRestDataObtainer : MonRequesterDataObtainer<IMonRestRequesterPrototype>, IMonRestDataObtainer
    {
        /// <summary>
        /// Each counter holds how many distinct addresses of that kind are currently attached; it
        /// is positive only while one is present.
        /// </summary>
        private int _hasXPathCounter;
        private int _hasJPathCounter;
        private int _hasCsvCounter;

        public MonRestDataObtainer(uint updateRate, IMonRuntimeBlockDevice owner)
            : base(updateRate, new(-1), owner)
        {
        
        }

        protected override void CanBeAttachedCore(IMonConnectorAddressPrototype address,
            MonImmutableTrue signal)
        {
            // Only REST columnar or path-data addresses are accepted; for any other address the
            // signal is left off.
            if (address is IMonRestColumnarAddressPrototype or IMonPathDataAddressPrototype)
            {
                signal.TurnOn();
            }
        }
        
        protected override bool IsExceed(MonAggregatedCount value, MonAggregatedCount constraint)
        {
            return false;
        }
        
        protected override MonSourceValuesOrder GetOriginValuesOrder(IMonRestRequesterPrototype prototype) =>
            MonSourceValuesOrder.QueryOrder;

        /// <summary>
        /// The flag selects +1 for attach or -1 for detach. Attaching two JPath addresses gives a
        /// counter of 2; detaching one leaves 1, so HasJson stays true.
        /// </summary>
        private void SetHasAddressFlag(IMonConnectorAddressPrototype address, bool flag)
        {
            var value = !flag ? -1 : 1;

            if (address is IMonCommonPathDataAddress pathAddress)
            {
                switch (pathAddress.PathType)
                {
                    case MonPathAddressType.XPath:
                        _hasXPathCounter += value;
                        break;
                    case MonPathAddressType.JPath:
                        _hasJPathCounter += value;
                        break;
                    // A path type other than XPath or JPath throws, so such an address cannot be
                    // counted.
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            else if (address is IMonRestColumnarAddress)
            {
                _hasCsvCounter += value;
            }
        }

        protected override void AfterAttachInterceptor(
            MonObtainerAttach<IMonConnectorAddressPrototype> info)
        {
            base.AfterAttachInterceptor(info);

            // Counting only the first attach keeps repeated attaches of one address from inflating
            // the counter.
            if (info.IsFirst)
            {
                SetHasAddressFlag(info.Address, true);
            }
        }

        protected override void AfterDetachInterceptor(
            MonObtainerDetach<IMonConnectorAddressPrototype> info)
        {
            base.AfterDetachInterceptor(info);
            // Decrementing only on the last detach mirrors the first-attach increment, keeping
            // each counter balanced.
            if (info.IsLast)
            {
                SetHasAddressFlag(info.Address, false);
            }
        }

        public override int Order => 0;

        public bool HasCsv => _hasCsvCounter > 0;

        public bool HasJson => _hasJPathCounter > 0;

        public bool HasXml => _hasXPathCounter > 0;
    }
}
