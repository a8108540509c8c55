/*
 * Collects the legacy history values of one read, keyed by handle index. Callers fetch or create
 * each handle's container while reading. FinalizeData then post-processes every container, and
 * TryGetData returns them as IMonReadHistoryData.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime.History;
using Opc.Ua.Server;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public sealed class MonLegacyHistoryReadResult : IMonReadHistoryResult
	{
		public MonLegacyHistoryReadResult(bool hasError, Exception error)
		{
			HasError = hasError;
			Error = error;
			Data = new Dictionary<int, MonLegacyHistoryValues>();
		}

		public bool HasError { get; }
		public Exception Error { get; }

		public Dictionary<int, MonLegacyHistoryValues> Data { get; }

		public MonLegacyHistoryValues GetOrAddHistoryValues(int handleIndex, IMonRuntimeValueConverter valueConverter, MonDataType dataType, MonHistoryContinuePoint previousContinuePoint, IAggregateCalculator calculator)
		{
			MonLegacyHistoryValues values;
			// Only the first call for an index creates the container. Later calls return the
			// existing one and ignore the converter, data type, continue point and calculator
			// passed in.
			if (!Data.ContainsKey(handleIndex))
			{
				values = new MonLegacyHistoryValues(valueConverter, dataType, previousContinuePoint, calculator);
				Data.Add(handleIndex, values);
			}
			else
			{
				values = Data[handleIndex];
			}

			return values;
		}

		/// <summary>
		/// 	Post-processes the result.
		/// </summary>
		public void FinalizeData(MonReadHistoryParameters @params, MonHistorianCapabilities caps)
		{
			foreach (var result in Data)
			{
				result.Value.FinalizeData(@params, caps);
			}
		}

		public bool TryGetData(int key, out IMonReadHistoryData result)
		{
			if (Data.TryGetValue(key, out var values))
			{
				result = values;
				return true;
			}

			result = null;
			return false;
		}
	}
}
