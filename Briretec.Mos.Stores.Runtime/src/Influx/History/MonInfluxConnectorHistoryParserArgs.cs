/*
 * Specializes the generic Influx history parser arguments for the connector: the prototype is the
 * connector, the items are fixed history items over connector tag addresses, and the group is an
 * aggregated history group keyed by tagset key collections.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Influx;
using Briretec.Mos.Stores.Runtime.Common;
using DataAddressPrototype = Briretec.Mos.Stores.Influx.DataAddresses.MonInfluxConnectorTagAddressPrototype;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
	public sealed class MonInfluxConnectorHistoryParserArgs :
		MonInfluxHistoryParserArgs<MonInfluxConnectorPrototype, MonFixedHistoryItem<DataAddressPrototype>, DataAddressPrototype>
	{
		/// <summary>
		/// Every argument is passed to the base unchanged, so the base constructor's checks and
		/// storage apply as they are.
		/// </summary>
		public MonInfluxConnectorHistoryParserArgs(
			IMonRuntimeHistorian historian,
			MonReadHistoryParameters @params,
			IList<MonInfluxHistoryTemporaryResult> temporaryResults,
			MonInfluxConnectorPrototype proto,
			MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit, MonFixedHistoryItem<DataAddressPrototype>, DataAddressPrototype> group)
			: base(historian, @params, temporaryResults, proto, group)
		{ }
	}
}
