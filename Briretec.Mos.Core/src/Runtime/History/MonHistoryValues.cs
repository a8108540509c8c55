/*
 * Collects the history values read for one item and turns them into the result of a history read.
 * Callers add raw points and bound points with AddValue, which converts each one to the item's
 * data type with an OPC UA status, then call FinalizeData once. FinalizeData adds the left and
 * right bounds to the raw data, runs the data through the aggregate calculator when one was given,
 * and trims the result to the value limit. Trimming sets NextContinuePoint where the read should
 * resume. ResultingData is null until FinalizeData has run.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Utils;
using Opc.Ua;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.History
{
    public sealed class MonHistoryValues
    {
        private readonly MonDataType _dataType;
        private readonly IMonRuntimeValueConverter _valueConverter;
        private readonly IAggregateCalculator _calculator;
        /// <summary>
        /// Raw points in the order added. CompleteBounds inserts the bounds here, so a calculator
        /// sees them along with the data.
        /// </summary>
        private readonly HistoryData _rawData = new HistoryData();

        public void AddValue(DateTime timeUtc, object value, StatusCode statusCode, MonHistoryPointType pointType)
        {
            DataValue val;
            try
            {
                if (value == null)
                {
                    // A null value is stored as a null variant with BadTypeMismatch rather than
                    // dropped, so the point keeps its timestamp.
                    val = new DataValue(Variant.Null, StatusCodes.BadTypeMismatch, timeUtc);
                }
                else
                {
                    // The converter is optional; without it the value is used as given.
                    object converted = _valueConverter != null
                        ? _valueConverter.Convert(value)
                        : value;

                    // The data type's default value gives the target CLR type, and any other type
                    // goes through Convert.ChangeType. For example, the string "12" into Int32
                    // gives 12, "abc" throws FormatException and "300" into Byte throws
                    // OverflowException.
                    if (converted.GetType() == _dataType.GetDefaultValue().GetType())
                        val = new DataValue(new Variant(converted), statusCode, timeUtc);
                    else
                        val = new DataValue(new Variant(System.Convert.ChangeType(converted, _dataType.GetDefaultValue().GetType())), statusCode, timeUtc);
                }
            }
            catch (InvalidCastException)
            {
                val = new DataValue(Variant.Null, StatusCodes.BadTypeMismatch, timeUtc);
            }
            catch (FormatException)
            {
                val = new DataValue(Variant.Null, StatusCodes.BadTypeMismatch, timeUtc);
            }
            catch (OverflowException)
            {
                val = new DataValue(Variant.Null, StatusCodes.BadOutOfRange, timeUtc);
            }
            catch (Exception)
            {
                // This also catches the NullReferenceException raised when the converter returns
                // null, so such a point is stored with a Bad status.
                val = new DataValue(Variant.Null, StatusCodes.Bad, timeUtc);
            }

            switch (pointType)
            {
                case MonHistoryPointType.LeftBound:
                    // A later bound of the same kind replaces the stored one.
                    StoredLeftBound = val;
                    break;
                case MonHistoryPointType.RightBound:
                    StoredRightBound = val;
                    break;
                case MonHistoryPointType.Data:
                    _rawData.DataValues.Add(val);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void QueueProcessedValues(MonReadHistoryOptions options, IAggregateCalculator calculator, bool returnPartial,
            IList<DataValue> values)
        {
            // Drains every value the calculator has ready. returnPartial lets it also emit values
            // for intervals not yet complete.
            var processedValue = calculator.GetProcessedValue(returnPartial);
            while (processedValue != null)
            {
                values.Add(processedValue);
                processedValue = calculator.GetProcessedValue(returnPartial);
                // Cancellation is checked after each value taken, so a long drain can be stopped.
                options.CancellationSource.Token.ThrowIfCancellationRequested();
            }
        }

        private void CompleteBounds(MonReadHistoryOptions options)
        {
            var values = _rawData.DataValues;

            if (options.ReturnBounds)
            {
                DataValue boundLeft = StoredLeftBound;
                DataValue boundRight = StoredRightBound;

                // Missing bounds are marked BadBoundNotFound when the historian can read bounds,
                // and BadBoundNotSupported when it cannot.
                uint boundError = options.HistorianCapabilities.CanReadBounds
                    ? StatusCodes.BadBoundNotFound
                    : StatusCodes.BadBoundNotSupported;

                // No left bound is added when the first raw point lies exactly at LeftBoundTime.
                // Otherwise the stored bound is used, or an error placeholder at LeftBoundTime.
                var left = values.Count > 0 && values[0].SourceTimestamp == options.LeftBoundTime
                    ? null
                    : boundLeft ?? new DataValue(Variant.Null, boundError, options.LeftBoundTime);

                DataValue right;
                if (boundRight != null)
                {
                    right = boundRight;
                }
                else if (options.RightBoundTime.HasValue)
                {
                    right = new DataValue(Variant.Null, boundError, options.RightBoundTime.Value); 
                }
                else if (values.Count > 0)
                {
                    // With no stored bound and no right bound time, the placeholder sits one
                    // second past the last point in the read direction. A last point at t gives t
                    // plus one second forward and t minus one second backward.
                    DataValue lastValue = values[values.Count - 1];
                    DateTime newTimestamp =
                        options.IsForward
                            ? lastValue.SourceTimestamp.AddSeconds(1)
                            : lastValue.SourceTimestamp.AddSeconds(-1);

                    right = new DataValue(Variant.Null, boundError, newTimestamp);

                }
                else
                {
                    right = new DataValue(Variant.Null, boundError, MonDateTimeUtils.UnspecifiedTime);
                }

                if (left != null)
                {
                    // The left bound is inserted only on the first page of a read, when there is
                    // no previous continue point or it is marked FirstChance.
                    if (PreviousContinuePoint == null || PreviousContinuePoint.FirstChance)
                        values.Insert(0, left);
                }

                // The right bound is always appended when bounds are requested.
                values.Add(right);
            }
        }

        private void TrimResults(MonReadHistoryOptions options)
        {
            if (options.ValuesLimit != null)
            {
                DataValue continuePointDataValue = null;
                while (ResultingData.DataValues.Count > options.ValuesLimit)
                {
                    // Remembers the last value removed, which ends up as the earliest one cut.
                    // With a limit of 3 and five values t0 to t4, t4 and then t3 are removed, and
                    // t3 is kept.
                    continuePointDataValue = ResultingData.DataValues[ResultingData.DataValues.Count - 1];
                    ResultingData.DataValues.RemoveAt(ResultingData.DataValues.Count - 1);
                }

                if (continuePointDataValue != null && options.CanBeContinued)
                {
                    DateTime continuePoint = continuePointDataValue.SourceTimestamp;
                    // The next read resumes at the timestamp of the first value that did not fit.
                    NextContinuePoint = new MonNextTimeContinuePoint(continuePoint, false, false);
                }
            }
        }


        public void FinalizeData(MonReadHistoryOptions options)
        {
            // Bounds are added before aggregation and trimming, so they are processed and counted
            // like data points.
            CompleteBounds(options);

            if (_calculator == null)
            {
                // The result is the same object as the raw data; no copy is made.
                ResultingData = _rawData;
                
            }
            else
            {
                var processedData = new HistoryData();

                foreach (var val in _rawData.DataValues)
                {
                    _calculator.QueueRawValue(val);
                    // Takes only complete intervals after each raw value. The final call with
                    // returnPartial true flushes whatever remains.
                    QueueProcessedValues(options, _calculator, false, processedData.DataValues);
                }
                QueueProcessedValues(options, _calculator, true, processedData.DataValues);
                
                ResultingData = processedData;
            }
            // The limit applies to the final values, after any aggregation.
            TrimResults(options);
        }

        public DataValue StoredLeftBound { get; private set; }

        public DataValue StoredRightBound { get; private set; }

        public MonHistoryValues([CanBeNull]IMonRuntimeValueConverter valueConverter, MonDataType dataType, [CanBeNull] MonNextTimeContinuePoint previousContinuePoint, [CanBeNull]IAggregateCalculator calculator)
        {
            _valueConverter = valueConverter;
            _dataType = dataType;
            _calculator = calculator;

            PreviousContinuePoint = previousContinuePoint;
        }

        public HistoryData ResultingData { get; private set; }

        public MonNextTimeContinuePoint PreviousContinuePoint { get; }
        public MonNextTimeContinuePoint NextContinuePoint { get; private set; }
    }
}
