/*
 * Legacy fixed history item that pairs the base item's settings (OPC index, address, aggregate
 * calculator, value converter, data types, continue point) with the runtime time series behind it.
 * The constructor passes everything except the series straight to the base class.
 */
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Opc.Ua.Server;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	/// <summary>
	/// Legacy class. Don't use this in future
	/// </summary>
	[Obsolete("Legacy class. Don't use this in future")]
	public class MonFixedTimeSeries<TBaseAddress> : MonFixedHistoryItem<TBaseAddress> where TBaseAddress : IMonStoreAddressPrototype
	{
		public MonFixedTimeSeries(int opcIndex,
			TBaseAddress address,
			IAggregateCalculator calculator,
			IMonRuntimeValueConverter valueConverter,
			bool strict,
			MonDataType originType,
			MonDataType targetType,
			MonHistoryContinuePoint startFrom,
			MonRuntimeTimeSeries underlying
		) : base(opcIndex, address, calculator, valueConverter, strict, originType, targetType, startFrom)
		{
			// A null series throws ArgumentNullException, so Underlying is never null after
			// construction.
			Underlying = underlying ?? throw new ArgumentNullException(nameof(underlying));
		}

		public MonRuntimeTimeSeries Underlying { get; }
	}
}
