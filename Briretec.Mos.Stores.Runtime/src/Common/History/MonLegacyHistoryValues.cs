/*
 * Holds one node's legacy history read result. AddValue converts raw rows into OPC UA DataValues
 * and files each one as general data or as a stored left or right bound. FinalizeData then adds
 * bound entries, runs the optional aggregate calculator, and trims the output to the per-node
 * limit. ResultingData and HasValues read the HistoryData that FinalizeData assigns, so GetHistory
 * throws until FinalizeData has run. StartFrom is set only when trimming removes values from a
 * read that can continue.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;
using Opc.Ua;
using Opc.Ua.Server;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public sealed class MonLegacyHistoryValues : IMonReadHistoryData
	{
		private readonly MonDataType _dataType;
		private readonly IMonRuntimeValueConverter _valueConverter;
		private readonly IAggregateCalculator _calculator;
		private readonly HistoryData _rawData = new HistoryData();

		public MonLegacyHistoryValues(IMonRuntimeValueConverter valueConverter, MonDataType dataType, MonHistoryContinuePoint previousContinuePoint, IAggregateCalculator calculator)
		{
			_valueConverter = valueConverter;
			_dataType = dataType;
			_calculator = calculator;

			PreviousContinuePoint = previousContinuePoint;
		}

		public bool HasValues => ResultingData.DataValues.Count > 0;

		public DataValue StoredLeftBound { get; private set; }
		public DataValue StoredRightBound { get; private set; }

		public HistoryData ResultingData { get; private set; }
		public MonHistoryContinuePoint PreviousContinuePoint { get; }
		public MonHistoryContinuePoint StartFrom { get; private set; }

		private void QueueProcessedValues(MonReadHistoryParameters @params, IAggregateCalculator calculator, bool returnPartial, IList<DataValue> values)
		{
			// Drains every value the calculator has ready and checks for cancellation after each
			// one. The returnPartial flag lets the calculator emit an incomplete last interval.
			var next = calculator.GetProcessedValue(returnPartial);
			while (next != null)
			{
				values.Add(next);
				next = calculator.GetProcessedValue(returnPartial);
				@params.CancellationToken.ThrowIfCancellationRequested();
			}
		}

		private void CompleteBounds(MonReadHistoryParameters @params, MonHistorianCapabilities caps)
		{
			var results = _rawData.DataValues;

			if (!@params.ReturnBounds)
			{
				return;
			}

			var left = StoredLeftBound;
			var right = StoredRightBound;

			// A missing bound gets BadBoundNotFound when the historian can read bounds and
			// BadBoundNotSupported when it cannot.
			var badCode = caps.CanReadBounds ? StatusCodes.BadBoundNotFound : StatusCodes.BadBoundNotSupported;

			DataValue resultLeft;
			// No separate left bound is added when the first raw value already sits exactly at the
			// left bound time.
			if (results.Count > 0 && results[0].SourceTimestamp == @params.LeftBoundTime)
			{
				resultLeft = null;
			}
			else if (left != null)
				resultLeft = left;
			else resultLeft = new DataValue(Variant.Null, badCode, @params.LeftBoundTime);

			DataValue resultRight;
			if (right != null)
				resultRight = right;
			else if (@params.RightBoundTime != null)
				resultRight = new DataValue(Variant.Null, badCode, @params.RightBoundTime.Value);
			else if (results.Count > 0)
			{
				var lastValue = results[^1].SourceTimestamp;
				DateTime bound;
				if (@params.IsForward)
					bound = lastValue.AddSeconds(1);
				else bound = lastValue.AddSeconds(-1);

				resultRight = new DataValue(Variant.Null, badCode, bound);
			}
			else
			{
				resultRight = new DataValue(Variant.Null, badCode, MonDateTimeUtils.UnspecifiedTime);
			}

			// The left bound is added only on the first page, which means no continue point or one
			// still marked FirstChance.
			if (resultLeft != null && (PreviousContinuePoint == null || PreviousContinuePoint.FirstChance))
			{
				results.Insert(0, resultLeft);
			}

			results.Add(resultRight);
		}

		private void TrimResults(MonReadHistoryParameters @params)
		{
			long? limit = @params.LimitPerNode;
			if (limit != null)
			{
				DataValue last = null;
				// Trimming removes values from the end. With a limit of 3 and five values, indices
				// 4 and then 3 are removed, leaving last as the value at index 3, and its
				// timestamp becomes the next continue point. Without a calculator, inserted bounds
				// count toward the limit.
				while (ResultingData.DataValues.Count > limit)
				{
					last = ResultingData.DataValues[^1];
					ResultingData.DataValues.RemoveAt(ResultingData.DataValues.Count - 1);
				}

				if (last != null && @params.CanBeContinued)
				{
					var known = last.SourceTimestamp;
					StartFrom = new MonHistoryContinuePoint(known, MonReadHistoryStage.GeneralData);
				}
			}
		}

		public void FinalizeData(MonReadHistoryParameters @params, MonHistorianCapabilities caps)
		{
			// Bounds are completed on the raw data before aggregation, so with a calculator they
			// pass through it like any other value.
			CompleteBounds(@params, caps);

			if (_calculator is null)
			{
				ResultingData = _rawData;
			}
			else
			{
				var processed = new HistoryData();
				foreach (var value in _rawData.DataValues)
				{
					_calculator.QueueRawValue(value);
					QueueProcessedValues(@params, _calculator, false, processed.DataValues);
				}

				// A final drain with returnPartial set flushes the last, possibly incomplete,
				// interval.
				QueueProcessedValues(@params, _calculator, true, processed.DataValues);
				ResultingData = processed;
			}

			TrimResults(@params);
		}

		public void AddValue(DateTime utcTimestamp, object input, MonValueStatus statusCode, MonReadHistoryStage stage)
		{
			// The stored value is the converted value, with its status mapped to an OPC UA status
			// code and stamped with the given UTC time.
			var final = MonFinalValueState.FromOrigin(new MonFinalizingOptions(MonRawValueState.FromValue(_dataType, true, input, (MonRuntimeValueStatus)statusCode, utcTimestamp), _valueConverter, null, _dataType, true));
			var value = new DataValue(new Variant(final.ActualValue), final.Status.ToOpcUaStatus(), utcTimestamp);
			switch (stage)
			{
				case MonReadHistoryStage.GeneralData:
					_rawData.DataValues.Add(value);
					break;
				// Each bound stage keeps only the last value added for it, and any other stage
				// throws.
				case MonReadHistoryStage.LeftBound:
					StoredLeftBound = value;
					break;
				case MonReadHistoryStage.RightBound:
					StoredRightBound = value;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public IEncodeable GetHistory()
		{
			var data = ResultingData;
			if (data is null)
				throw new InvalidOperationException("Historical data has not been initialized");

			return data;
		}
	}
}
