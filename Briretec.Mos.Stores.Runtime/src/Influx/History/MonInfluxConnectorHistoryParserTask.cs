/*
 * Specializes the Influx history parser task for connector tag addresses. The base task drives the
 * parsing and calls these overrides to learn, per address, the tagset key, the data type, the
 * value field name and the status to attach. The connector supplies no status column, so every
 * parsed value gets the None status.
 */
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Common;
using Newtonsoft.Json.Linq;
using DataAddressKey = Briretec.Mos.Stores.Influx.DataAddresses.MonInfluxConnectorTagAddressKey;
using DataAddressPrototype = Briretec.Mos.Stores.Influx.DataAddresses.MonInfluxConnectorTagAddressPrototype;
using MonInfluxConnectorPrototype = Briretec.Mos.Stores.Influx.MonInfluxConnectorPrototype;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
	public sealed class MonInfluxConnectorHistoryParserTask :
		MonInfluxHistoryParserTask<MonInfluxConnectorPrototype, MonFixedHistoryItem<DataAddressPrototype>, DataAddressPrototype, MonInfluxConnectorHistoryParserArgs>
	{
		//CTOR:
		public MonInfluxConnectorHistoryParserTask(IMonTaskProducer producer, [NotNull] MonInfluxConnectorHistoryParserArgs iteration, [CanBeNull] Action<MonQueuedCompleteCallbackArgs<MonInfluxConnectorHistoryParserArgs>> completeCallback) : base(producer, iteration, completeCallback)
		{ }

		/// <summary>
		/// The tagset key comes from the address alone, through
		/// MonInfluxConnectorUtils.GetAddressKey, as in the obtainer's address keys.
		/// </summary>
		protected override DataAddressKey GetTagSet(MonInfluxConnectorHistoryParserArgs args, MonFixedHistoryItem<DataAddressPrototype> fixedItem, DataAddressPrototype address) => MonInfluxConnectorUtils.GetAddressKey(address);

		protected override MonDataType GetDataType(DataAddressPrototype address) => address.DataType;

		/// <summary>
		/// The value is read from the Influx field whose name is the address's FieldKey.
		/// </summary>
		protected override string GetValueFieldName(DataAddressPrototype address) => address.FieldKey;

		/// <summary>
		/// Returns null because no status field name is supplied for connector addresses.
		/// </summary>
		protected override string GetStatusFieldName(DataAddressPrototype address) => null;

		/// <summary>
		/// Status does not depend on the JSON row or column index: every value is reported as None.
		/// </summary>
		protected override MonRuntimeValueStatus GetStatusCode(MonReadHistoryParameters options,
																DataAddressPrototype address, JToken json, int columnIndex) => MonValueStatus.None;
	}
}
