// Plain in-process stand-in for the OPC UA server library: a calculator of one simple aggregate. Raw
// values come in read order (forward or backward in time); each processing interval yields one value
// stamped with the interval's start in read direction; an interval without good data yields BadNoData.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    internal sealed class AggregateCalculator : IAggregateCalculator
    {
        public enum Kind
        {
            Average,
            Minimum,
            Maximum,
            Range,
            Count,
            Start,
            End,
            Delta
        }

        private readonly Kind _kind;
        private readonly DateTime _start;
        private readonly DateTime _end;
        private readonly double _interval;
        private readonly bool _forward;
        private readonly bool _endKnown;
        private readonly AggregateConfiguration _configuration;
        private readonly Queue<DataValue> _done = new Queue<DataValue>();
        private List<DataValue> _values = new List<DataValue>();
        private long _index;
        private bool _finished;

        public AggregateCalculator(Kind kind, DateTime startTime, DateTime endTime, double processingInterval,
            AggregateConfiguration configuration)
        {
            _kind = kind;
            _start = startTime;
            _end = endTime;
            _endKnown = endTime != DateTime.MinValue;
            _forward = !_endKnown || endTime >= startTime;
            _interval = processingInterval;
            _configuration = configuration;
        }

        public bool QueueRawValue(DataValue value)
        {
            if (_finished || value == null)
            {
                return false;
            }

            var time = value.SourceTimestamp;

            if (!InRead(time))
            {
                return false;
            }

            while (!Contains(_index, time))
            {
                if (!IsBeyond(_index, time))
                {
                    // Out of order: the value belongs to an interval already finished.
                    return false;
                }

                FinishInterval();
            }

            _values.Add(value);
            return true;
        }

        public DataValue GetProcessedValue(bool returnPartial)
        {
            if (_done.Count > 0)
            {
                return _done.Dequeue();
            }

            if (!returnPartial || _finished)
            {
                return null;
            }

            _finished = true;
            FinishInterval();

            if (_endKnown && _interval > 0)
            {
                var count = (long)Math.Ceiling(Math.Abs((_end - _start).TotalMilliseconds) / _interval);

                while (_index < count)
                {
                    FinishInterval();
                }
            }

            return _done.Count > 0 ? _done.Dequeue() : null;
        }

        private void FinishInterval()
        {
            _done.Enqueue(Compute(IntervalStamp(_index), _values));
            _values = new List<DataValue>();
            _index++;
        }

        private bool InRead(DateTime time)
        {
            if (_forward)
            {
                return time >= _start && (!_endKnown || time < _end);
            }

            return time <= _start && time > _end;
        }

        private DateTime IntervalStamp(long index) =>
            _interval <= 0 ? _start : _forward ? _start.AddMilliseconds(index * _interval) : _start.AddMilliseconds(-index * _interval);

        private bool Contains(long index, DateTime time)
        {
            if (_interval <= 0)
            {
                return true;
            }

            var stamp = IntervalStamp(index);

            return _forward
                ? time >= stamp && time < stamp.AddMilliseconds(_interval)
                : time <= stamp && time > stamp.AddMilliseconds(-_interval);
        }

        private bool IsBeyond(long index, DateTime time)
        {
            var stamp = IntervalStamp(index);

            return _forward ? time >= stamp.AddMilliseconds(_interval) : time <= stamp.AddMilliseconds(-_interval);
        }

        private bool IsGood(DataValue value) =>
            StatusCode.IsGood(value.StatusCode) ||
            (!_configuration.TreatUncertainAsBad && StatusCode.IsUncertain(value.StatusCode));

        private DataValue Compute(DateTime stamp, List<DataValue> values)
        {
            var good = values.Where(IsGood).OrderBy(x => x.SourceTimestamp).ToList();

            if (_kind == Kind.Count)
            {
                return new DataValue(new Variant(good.Count), StatusCodes.Good, stamp);
            }

            if (_kind == Kind.Start || _kind == Kind.End)
            {
                if (good.Count == 0)
                {
                    return NoData(stamp);
                }

                var raw = _kind == Kind.Start ? good[0] : good[good.Count - 1];
                return new DataValue(raw.WrappedValue, raw.StatusCode, stamp);
            }

            var numbers = good
                .Select(x => (Value: x, Number: ToNumber(x.Value)))
                .Where(x => x.Number.HasValue)
                .ToList();

            if (numbers.Count == 0)
            {
                return NoData(stamp);
            }

            switch (_kind)
            {
                case Kind.Minimum:
                    return new DataValue(numbers.OrderBy(x => x.Number).First().Value.WrappedValue, StatusCodes.Good, stamp);
                case Kind.Maximum:
                    return new DataValue(numbers.OrderByDescending(x => x.Number).First().Value.WrappedValue, StatusCodes.Good, stamp);
                case Kind.Range:
                    return new DataValue(new Variant(numbers.Max(x => x.Number.Value) - numbers.Min(x => x.Number.Value)), StatusCodes.Good, stamp);
                case Kind.Delta:
                    return new DataValue(new Variant(numbers[numbers.Count - 1].Number.Value - numbers[0].Number.Value), StatusCodes.Good, stamp);
                default:
                    return new DataValue(new Variant(numbers.Average(x => x.Number.Value)), StatusCodes.Good, stamp);
            }
        }

        private static DataValue NoData(DateTime stamp) => new DataValue(Variant.Null, StatusCodes.BadNoData, stamp);

        private static double? ToNumber(object value)
        {
            switch (value)
            {
                case bool b: return b ? 1 : 0;
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case float _:
                case double _:
                case decimal _:
                    return Convert.ToDouble(value);
                default:
                    return null;
            }
        }
    }
}
