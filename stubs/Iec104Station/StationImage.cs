// Stand-in IEC 60870-5-104 controlled station for runs of this project (a small device written for
// it, no vendor code), built on the lib60870 stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;

namespace Iec104Station
{
    /// <summary>
    /// The station's points. Monitor points: single points 100-104, double points 200-201, short
    /// floats 300-303, scaled 400, normalized 500, step position 600, bitstring 700, counters
    /// 800-801. A command to address 1000 + n acts on the monitor point n (single, double and step
    /// commands, set-points, bitstrings); parameters (P_ME_NC_1) go to addresses 5000 and up.
    /// </summary>
    public sealed class StationImage
    {
        private readonly object _lock = new object();
        private readonly SortedDictionary<int, bool> _singles = new SortedDictionary<int, bool> { [100] = true, [101] = false, [102] = true, [103] = false, [104] = true };
        private readonly SortedDictionary<int, DoublePointValue> _doubles = new SortedDictionary<int, DoublePointValue> { [200] = DoublePointValue.ON, [201] = DoublePointValue.OFF };
        private readonly SortedDictionary<int, float> _floats = new SortedDictionary<int, float> { [300] = 12.5f, [301] = -3.25f, [302] = 1000f, [303] = 0f };
        private readonly SortedDictionary<int, short> _scaled = new SortedDictionary<int, short> { [400] = 1234 };
        private readonly SortedDictionary<int, float> _normalized = new SortedDictionary<int, float> { [500] = 0.5f };
        private readonly SortedDictionary<int, int> _steps = new SortedDictionary<int, int> { [600] = 5 };
        private readonly SortedDictionary<int, uint> _bitstrings = new SortedDictionary<int, uint> { [700] = 0xA5A5F00F };
        private readonly SortedDictionary<int, int> _counters = new SortedDictionary<int, int> { [800] = 100, [801] = 2000 };
        private readonly SortedDictionary<int, float> _parameters = new SortedDictionary<int, float>();
        private int _counterSequence;

        /// <summary>
        /// Every monitor point, grouped by type, as information objects without time tag.
        /// </summary>
        public IList<IList<InformationObject>> MonitorGroups()
        {
            var good = new QualityDescriptor();
            lock (_lock)
            {
                return new List<IList<InformationObject>>
                {
                    _singles.Select(x => (InformationObject)new SinglePointInformation(x.Key, x.Value, good)).ToList(),
                    _doubles.Select(x => (InformationObject)new DoublePointInformation(x.Key, x.Value, good)).ToList(),
                    _floats.Select(x => (InformationObject)new MeasuredValueShort(x.Key, x.Value, good)).ToList(),
                    _scaled.Select(x => (InformationObject)new MeasuredValueScaled(x.Key, x.Value, good)).ToList(),
                    _normalized.Select(x => (InformationObject)new MeasuredValueNormalized(x.Key, x.Value, good)).ToList(),
                    _steps.Select(x => (InformationObject)new StepPositionInformation(x.Key, x.Value, false, good)).ToList(),
                    _bitstrings.Select(x => (InformationObject)new Bitstring32(x.Key, x.Value, good)).ToList()
                };
            }
        }

        public IList<InformationObject> Counters()
        {
            lock (_lock)
            {
                _counterSequence = (_counterSequence + 1) & 0x1F;
                return _counters.Select(x => (InformationObject)new IntegratedTotals(x.Key,
                    new BinaryCounterReading { Value = x.Value, SequenceNumber = _counterSequence })).ToList();
            }
        }

        /// <summary>
        /// The monitor point at an address, or null.
        /// </summary>
        public InformationObject Find(int ioa)
        {
            return MonitorGroups().SelectMany(x => x).Concat(Counters()).FirstOrDefault(x => x.ObjectAddress == ioa);
        }

        /// <summary>
        /// Carries out a command; returns the changed monitor point (with time tag), or null when
        /// the address or the type does not fit.
        /// </summary>
        public InformationObject Execute(InformationObject command, DateTime now)
        {
            var time = new CP56Time2a(now);
            var good = new QualityDescriptor();
            var target = command.ObjectAddress - 1000;
            lock (_lock)
            {
                switch (command)
                {
                    case SingleCommand sc when _singles.ContainsKey(target):
                        _singles[target] = sc.State;
                        return new SinglePointWithCP56Time2a(target, sc.State, good, time);
                    case DoubleCommand dc when _doubles.ContainsKey(target) && (dc.State == 1 || dc.State == 2):
                        _doubles[target] = (DoublePointValue)dc.State;
                        return new DoublePointWithCP56Time2a(target, (DoublePointValue)dc.State, good, time);
                    case StepCommand rc when _steps.ContainsKey(target) && (rc.State == StepCommandValue.LOWER || rc.State == StepCommandValue.HIGHER):
                        _steps[target] = Math.Max(-64, Math.Min(63, _steps[target] + (rc.State == StepCommandValue.HIGHER ? 1 : -1)));
                        return new StepPositionWithCP56Time2a(target, _steps[target], false, good, time);
                    case SetpointCommandShort se when _floats.ContainsKey(target):
                        _floats[target] = se.Value;
                        return new MeasuredValueShortWithCP56Time2a(target, se.Value, good, time);
                    case SetpointCommandScaled se when _scaled.ContainsKey(target):
                        _scaled[target] = se.ScaledValue.ShortValue;
                        return new MeasuredValueScaledWithCP56Time2a(target, se.ScaledValue.ShortValue, good, time);
                    case SetpointCommandNormalized se when _normalized.ContainsKey(target):
                        _normalized[target] = se.NormalizedValue;
                        return new MeasuredValueNormalizedWithCP56Time2a(target, se.NormalizedValue, good, time);
                    case Bitstring32Command bo when _bitstrings.ContainsKey(target):
                        _bitstrings[target] = bo.Value;
                        return new Bitstring32WithCP56Time2a(target, bo.Value, good, time);
                    case ParameterFloatValue pm when command.ObjectAddress >= 5000:
                        _parameters[command.ObjectAddress] = pm.Value;
                        return pm;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Moves the first short float and the first counter, as a running process would.
        /// </summary>
        public InformationObject Change(DateTime now)
        {
            lock (_lock)
            {
                _floats[300] = (float)Math.Round(_floats[300] + 0.5, 1);
                _counters[800]++;
                return new MeasuredValueShortWithCP56Time2a(300, _floats[300], new QualityDescriptor(), new CP56Time2a(now));
            }
        }
    }
}
