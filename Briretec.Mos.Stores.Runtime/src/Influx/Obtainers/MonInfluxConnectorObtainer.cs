/*
 * Polls Influx connector tag addresses in aggregated-count groups for one block device. Only
 * addresses whose tagset matches the key collection given at construction are accepted. The base
 * obtainer calls these overrides to decide attachment, create each group as a
 * MonInfluxConnectorBlock bound to the owner, key and order the addresses, and learn that only
 * group reads are supported. Unsolicited values are not supported and throw.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Influx.Blocks;
using Briretec.Mos.Stores.Runtime.Influx.Driver;
using InfluxConnectorPrototype = Briretec.Mos.Stores.Influx.MonInfluxConnectorPrototype;
using DataAddressKey = Briretec.Mos.Stores.Influx.DataAddresses.MonInfluxConnectorTagAddressKey;
using DataAddressPrototype = Briretec.Mos.Stores.Influx.DataAddresses.MonInfluxConnectorTagAddressPrototype;
using MonInfluxConnectorUtils = Briretec.Mos.Stores.Influx.DataAddresses.MonInfluxConnectorUtils;

namespace Briretec.Mos.Stores.Runtime.Influx.Obtainers
{
    public sealed class MonInfluxConnectorObtainer :
		MonAggregatedCountObtainer<MonInfluxConnectorBundle, InfluxConnectorPrototype,
									DataAddressPrototype, DataAddressKey,
									MonAggregatedCountGroup<MonInfluxConnectorBundle, InfluxConnectorPrototype, DataAddressPrototype, DataAddressKey>>
	{
		/// <summary>
		/// Addresses are ordered by ordinal comparison of their ToString text, so the order does
		/// not depend on culture; one static instance is shared by all obtainers.
		/// </summary>
		private static readonly MonKeyComparer<DataAddressPrototype, string> AddressComparerInstance = new MonKeyComparer<DataAddressPrototype, string>(x => x.ToString(), StringComparer.Ordinal, null, MonCompareMode.Normal);
		/// <summary>
		/// The tagset this obtainer serves, compared against each address's tagset in
		/// CanBeAttachedCore.
		/// </summary>
		private readonly MonTagsetKeyCollection _keys;
		//CTOR:
		public MonInfluxConnectorObtainer(uint updateRate, MonAggregatedCount constraint, IMonRuntimeBlockDevice owner, [NotNull] MonTagsetKeyCollection keys) : base(updateRate, constraint, owner)
		{
			// A null key collection fails at construction rather than at the first attachment
			// check.
			_keys = keys ?? throw new ArgumentNullException(nameof(keys));
		}

		//UNSOLICITED:
		protected override void GetUnsolicitedValues(MonInfluxConnectorBundle driver, InfluxConnectorPrototype device, IList<MonAddressValueSetCollection> data) => throw new NotSupportedException();
		protected override void CanBeAttachedCore(DataAddressPrototype address, MonImmutableTrue signal)
		{
			// The address's tag tuple is turned into a key collection so it can be compared with
			// the obtainer's keys.
			MonTagsetKeyCollection addressTagset = MonTagsetExtensions.AsKeys(address.GetTagAddressTuple());
			// On a mismatch the signal is left untouched, so the address is not attached to this
			// obtainer.
			if(_keys == addressTagset)
			{
				signal.TurnOn();
			}
		}

		/// <summary>
		/// Addresses can be read only as whole groups, not one by one.
		/// </summary>
		protected override MonObtainCapabilities GetObtainCapabilities(InfluxConnectorPrototype device) => MonObtainCapabilities.GroupReadingOnly;

		protected override MonAggregatedCountGroup<MonInfluxConnectorBundle, InfluxConnectorPrototype, DataAddressPrototype, DataAddressKey> GetGroupInstance() => new MonInfluxConnectorBlock(Owner);

		protected override DataAddressKey GetAddressKey(DataAddressPrototype prototype) => MonInfluxConnectorUtils.GetAddressKey(prototype);

		protected override MonSourceValuesOrder GetOriginValuesOrder(InfluxConnectorPrototype prototype) => MonSourceValuesOrder.Standard;

		protected override IComparer<DataAddressPrototype> Comparer => AddressComparerInstance;

		/// <summary>
		/// Unlike Comparer, this property builds a new comparer on every read.
		/// </summary>
		protected override IComparer<DataAddressKey> KeyComparer => new MonInfluxConnectorUtils.MonInfluxTagAddressComparer();

		/// <summary>
		/// Returns a fixed order of 0.
		/// </summary>
		public override int Order => 0;
	}
}
