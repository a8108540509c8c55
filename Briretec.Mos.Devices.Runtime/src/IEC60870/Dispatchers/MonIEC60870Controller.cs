/*
 * Serves as the base controller for IEC 60870 data points: it groups IOA addresses into capacity
 * blocks and turns received ASDUs into raw state bundles. Address validation follows the IOA size
 * configured on the primary device. InspectDeviceCore turns on the prepare signal whenever that
 * size changes. On every address-map change the valid addresses are sorted into buckets of 250
 * IOAs. GetValues decodes each information object into a MonIEC60870IO and maps it only against
 * the bucket its IOA falls in. Subclasses choose which ASDU type IDs a scan accepts and how block
 * keys are formed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using lib60870;
using lib60870.CS101;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Blocks;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Dispatchers
{
    public abstract class MonIEC60870Controller<TDriverBundle, TDevice> : MonCapacityBlockController<TDriverBundle, MonIEC60870BlockKey, IMonIOADataAddressPrototype, TDevice, MonIec60870ScanInfo<TDriverBundle, TDevice>>
        where TDriverBundle : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// Bucket width for IOARanges: IOA / 250 gives the range index. IOAs 0–249 fall in range 0,
        /// 250–499 in range 1, and IOA 1000 in range 4.
        /// </summary>
        public const int ITEMS_PER_RANGE = 250;

        /// <summary>
        /// Maps a range index to the addresses in that range. It is replaced as a whole on each
        /// address-map change and never edited in place. It starts empty, so GetValues maps nothing
        /// before the first change.
        /// </summary>
        protected IDictionary<int, IMonIOADataAddressPrototype[]> IOARanges { get; private set; } = new Dictionary<int, IMonIOADataAddressPrototype[]>();

        /// <summary>
        /// Last IOA size seen by InspectDeviceCore. It is null until the first inspection, so the
        /// first comparison always differs and requests a prepare.
        /// </summary>
        private MonSizeOfIOA? _savedSize;

        protected MonIEC60870Controller(uint updateRate, IMonRuntimeBlockDevice owner)
            : base(updateRate, 1, owner)
        {
        }

        /// <summary>
        /// Subclasses return true for the type IDs their scans handle.
        /// </summary>
        protected abstract bool IsScanMatchedAsdu(TypeID typeId);

        protected override Func<IMonIOADataAddressPrototype, bool> CreateAddressValidationFunction(MonDispatcherPrepareArgs<TDevice> args)
        {
            // Reads the primary device's Source state and casts it to the IEC 60870 primary
            // prototype; a state of any other type throws InvalidCastException.
            args.Owner.GetPrimaryDevice().GetState(MonRuntimeStateType.Source, out var state);

            var sizeOfIOA = ((IMonIEC60870PrimaryDevicePrototype)state).SizeOfIOA;
            // The returned predicate checks addresses against the octet width of the IOA field:
            // one, two or three octets. Any other size throws ArgumentOutOfRangeException.
            switch (sizeOfIOA)
            {
                case MonSizeOfIOA.One:
                    return MonIEC60870DataAddressUtils.IsValidOneOctetAddress;
                case MonSizeOfIOA.Two:
                    return MonIEC60870DataAddressUtils.IsValidTwoOctetAddress;
                case MonSizeOfIOA.Three:
                    return MonIEC60870DataAddressUtils.IsValidThreeOctetAddress;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void InspectDeviceCore(MonInspectDeviceArgs<TDevice> args)
        {
            args.Owner.GetPrimaryDevice().GetState(MonRuntimeStateType.Source, out var savedState);
            var primaryState = (IMonIEC60870PrimaryDevicePrototype)savedState;
            // The nullable comparison treats null and any size as unequal, so the first call
            // always turns Prepare on. Later calls do so only when the configured size actually
            // changes.
            if (_savedSize != primaryState.SizeOfIOA)
            {
                _savedSize = primaryState.SizeOfIOA;
                args.Prepare.TurnOn();
            }
        }
        protected override void AddressMapChangedHandler(MonAddressMapChangedArgs args)
        {
            // The base handler runs first; the range index is then rebuilt from scratch out of
            // args.ValidAddresses.
            base.AddressMapChangedHandler(args);

            var dic = new Dictionary<int, List<IMonIOADataAddressPrototype>>();
            foreach (var address in args.ValidAddresses)
            {
                // Null entries in the valid-address list are skipped.
                if (address != null)
                {
                    var iOAAddress = address as IMonIOADataAddressPrototype;
                    // The IOA is converted to int and divided with integer division, so IOA 260
                    // goes to key 1 and IOA 249 to key 0.
                    var key = (int)iOAAddress.IOA / ITEMS_PER_RANGE;
                    var items = new List<IMonIOADataAddressPrototype>();
                    // The first address in a range creates and registers that range's list; later
                    // addresses in the same range are appended to the stored list.
                    if (!dic.ContainsKey(key))
                    {
                        dic.Add(key, items);
                    }
                    else
                    {
                        items = dic[key];
                    }
                    items.Add(iOAAddress);
                }
            }

            //统计出每ITEMS_PER_RANGE个点进行一块、一块的扫描。其中key为块的序号
            IOARanges = dic.ToDictionary(p => p.Key, p => p.Value.ToArray());
        }

        /// <summary>
        /// 解析数据
        /// </summary>
        protected MonRawStateBundle[] GetValues(MonIec60870ScanInfo<TDriverBundle, TDevice> info, DateTime arrivalTimeUtc, ASDU asdu)
        {
            // An ASDU with no elements returns a shared empty array at once.
            if (asdu.NumberOfElements == 0)
            {
                return System.Array.Empty<MonRawStateBundle>();
            }

            var result = new List<MonRawStateBundle>();
            // Each element is decoded on its own. An ASDUParsingException on one element drops
            // only that element, and the loop continues with the next.
            for (int i = 0; i < asdu.NumberOfElements; i++)
            {
                try
                {
                    var io = new MonIEC60870IO();
                    var mv = asdu.GetElement(i);
                    io.ObjectAddress = mv.ObjectAddress;
                    // COT and the negative flag come from the ASDU header, so every element of one
                    // ASDU carries the same values.
                    io.COT = (ushort)asdu.Cot;
                    io.IsNegative = asdu.IsNegative;
                    // Branches on the type ID. Within each family only the CP56Time2a type fills
                    // Time; the other types in the same branch, such as M_ME_TC_1, leave Time
                    // null.
                    if (asdu.TypeId == TypeID.M_ME_NC_1 || //短浮点数
                        asdu.TypeId == TypeID.M_ME_TC_1 ||
                        asdu.TypeId == TypeID.M_ME_TF_1) //带时标的短浮点数值
                    {
                        MeasuredValueShort value = mv as MeasuredValueShort;
                        io.Value = value.Value;
                        io.Quality = value.Quality;
                        if (asdu.TypeId == TypeID.M_ME_TF_1)
                        {
                            MeasuredValueShortWithCP56Time2a cp = mv as MeasuredValueShortWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.M_ME_NB_1 || //标度化值
                             asdu.TypeId == TypeID.M_ME_TB_1 ||
                             asdu.TypeId == TypeID.M_ME_TE_1)
                    {
                        MeasuredValueScaled value = mv as MeasuredValueScaled;
                        // Scaled values are stored as their short value.
                        io.Value = value.ScaledValue.ShortValue;
                        io.Quality = value.Quality;
                        if (asdu.TypeId == TypeID.M_ME_TE_1)
                        {
                            MeasuredValueScaledWithCP56Time2a cp = mv as MeasuredValueScaledWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.M_SP_NA_1 ||
                             asdu.TypeId == TypeID.M_SP_TA_1 ||
                             asdu.TypeId == TypeID.M_SP_TB_1)
                    {
                        SinglePointInformation answer = mv as SinglePointInformation;
                        // The single-point state is stored as-is in the object-typed Value.
                        io.Value = answer.Value;
                        io.Quality = answer.Quality;
                        if (asdu.TypeId == TypeID.M_SP_TB_1)
                        {
                            SinglePointWithCP56Time2a cp = mv as SinglePointWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.M_DP_NA_1 ||
                             asdu.TypeId == TypeID.M_DP_TA_1 ||
                             asdu.TypeId == TypeID.M_DP_TB_1)
                    {
                        DoublePointInformation answer = mv as DoublePointInformation;
                        io.Value = answer.Value;
                        io.Quality = answer.Quality;
                        if (asdu.TypeId == TypeID.M_DP_TB_1)
                        {
                            DoublePointWithCP56Time2a cp = mv as DoublePointWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.M_ME_NA_1 ||
                             asdu.TypeId == TypeID.M_ME_TA_1 ||
                             asdu.TypeId == TypeID.M_ME_TD_1)
                    {
                        MeasuredValueNormalized value = mv as MeasuredValueNormalized;
                        io.Value = ((MeasuredValueNormalizedWithoutQuality)value).NormalizedValue;
                        io.Quality = value.Quality;
                        if (asdu.TypeId == TypeID.M_ME_TD_1)
                        {
                            MeasuredValueNormalizedWithCP56Time2a cp = mv as MeasuredValueNormalizedWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.M_ST_NA_1 ||
                             asdu.TypeId == TypeID.M_ST_TA_1 ||
                             asdu.TypeId == TypeID.M_ST_TB_1)
                    {
                        StepPositionInformation value = mv as StepPositionInformation;
                        io.Value = value.Value;
                        io.Quality = value.Quality;
                        // Step position is the only monitoring type that also records the
                        // Transient flag.
                        io.Transient = value.Transient;
                        if (asdu.TypeId == TypeID.M_ST_TB_1)
                        {
                            StepPositionWithCP56Time2a cp = mv as StepPositionWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.M_IT_NA_1 ||
                             asdu.TypeId == TypeID.M_IT_TA_1 ||
                             asdu.TypeId == TypeID.M_IT_TB_1)
                    {
                        IntegratedTotals value = mv as IntegratedTotals;
                        // Integrated totals take their value and sequence number from the BCR and
                        // have no quality descriptor of their own. A quality is built from the BCR
                        // flags: Invalid maps to Invalid, Adjusted to NonTopical, and Carry to
                        // Substituted.
                        io.Value = value.BCR.Value;
                        io.SequenceNumber = value.BCR.SequenceNumber;
                        io.Quality = new QualityDescriptor()
                        {
                            Invalid = value.BCR.Invalid,
                            NonTopical = value.BCR.Adjusted,
                            Substituted = value.BCR.Carry,
                        };
                        if (asdu.TypeId == TypeID.M_IT_TB_1)
                        {
                            IntegratedTotalsWithCP56Time2a cp = mv as IntegratedTotalsWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.M_BO_NA_1 ||
                             asdu.TypeId == TypeID.M_BO_TA_1 ||
                             asdu.TypeId == TypeID.M_BO_TB_1)
                    {
                        Bitstring32 value = mv as Bitstring32;
                        io.Value = value.Value;
                        io.Quality = value.Quality;
                        if (asdu.TypeId == TypeID.M_BO_TB_1)
                        {
                            Bitstring32WithCP56Time2a cp = mv as Bitstring32WithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.C_SC_NA_1 ||
                             asdu.TypeId == TypeID.C_SC_TA_1) //单点命令
                    {
                        SingleCommand value = mv as SingleCommand;
                        // Every command type sets IsControl. Single, double and step commands also
                        // carry their Select flag and QU.
                        io.IsControl = true;
                        io.IsSelect = value.Select;
                        io.Value = value.State;
                        io.QU = value.QU;
                        if (asdu.TypeId == TypeID.C_SC_TA_1)
                        {
                            var cp = mv as SingleCommandWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.C_DC_NA_1 ||
                             asdu.TypeId == TypeID.C_DC_TA_1) //双点命令
                    {
                        DoubleCommand value = mv as DoubleCommand;
                        io.IsControl = true;
                        io.IsSelect = value.Select;
                        io.Value = value.State;
                        io.QU = value.QU;
                        if (asdu.TypeId == TypeID.C_DC_TA_1)
                        {
                            var cp = mv as DoubleCommandWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.C_RC_NA_1 ||
                             asdu.TypeId == TypeID.C_RC_TA_1) //步调节命令
                    {
                        StepCommand value = mv as StepCommand;
                        io.IsControl = true;
                        io.IsSelect = value.Select;
                        // The step command state is stored as its integer value.
                        io.Value = (int)value.State; //0x01: Down, 0x02: Up,
                        io.QU = value.QU;
                        if (asdu.TypeId == TypeID.C_RC_TA_1)
                        {
                            StepCommandWithCP56Time2a cp = mv as StepCommandWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }

                    else if (asdu.TypeId == TypeID.C_SE_NA_1 ||
                             asdu.TypeId == TypeID.C_SE_TA_1) //设定值命令, 归一化值
                    {
                        SetpointCommandNormalized value = mv as SetpointCommandNormalized;
                        io.IsControl = true;
                        // Setpoint commands take Select from their QOS and leave QU at its default
                        // of 0.
                        io.IsSelect = value.QOS.Select;
                        io.Value = value.NormalizedValue;
                        if (asdu.TypeId == TypeID.C_SE_TA_1)
                        {
                            SetpointCommandNormalizedWithCP56Time2a cp = mv as SetpointCommandNormalizedWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.C_SE_NB_1 ||
                             asdu.TypeId == TypeID.C_SE_TB_1) //设定值命令, 标度化值
                    {
                        SetpointCommandScaled value = mv as SetpointCommandScaled;
                        io.IsControl = true;
                        io.IsSelect = value.QOS.Select;
                        io.Value = value.ScaledValue.ShortValue;
                        if (asdu.TypeId == TypeID.C_SE_TB_1)
                        {
                            SetpointCommandScaledWithCP56Time2a cp = mv as SetpointCommandScaledWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.C_SE_NC_1 ||
                             asdu.TypeId == TypeID.C_SE_TC_1) //设定值命令, 短浮点数
                    {
                        SetpointCommandShort value = mv as SetpointCommandShort;
                        io.IsControl = true;
                        io.IsSelect = value.QOS.Select;
                        io.Value = value.Value;
                        if (asdu.TypeId == TypeID.C_SE_TC_1)
                        {
                            SetpointCommandShortWithCP56Time2a cp = mv as SetpointCommandShortWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }
                    else if (asdu.TypeId == TypeID.C_BO_NA_1 ||
                             asdu.TypeId == TypeID.C_BO_TA_1) //比特串命令
                    {
                        Bitstring32Command value = mv as Bitstring32Command;
                        io.IsControl = true;
                        // Bitstring commands set neither IsSelect nor QU, so both keep their
                        // defaults.
                        io.Value = value.Value;
                        if (asdu.TypeId == TypeID.C_BO_TA_1)
                        {
                            Bitstring32CommandWithCP56Time2a cp = mv as Bitstring32CommandWithCP56Time2a;
                            io.Time = cp.Timestamp.GetDateTime(2000);
                        }
                    }

                    else
                    {
                        // An unlisted type ID throws NotSupportedException. The catch below only
                        // handles ASDUParsingException, so this exception leaves GetValues and
                        // discards the bundles already collected for this ASDU.
                        throw new NotSupportedException();
                    }

                    if (io.Time != null)
                    {
                        // Keeps the clock reading but marks its kind as Unspecified, dropping any
                        // Utc or Local tag from decoding.
                        io.Time = DateTime.SpecifyKind(io.Time.Value, DateTimeKind.Unspecified);
                    }

                    // Uses the same bucketing as AddressMapChangedHandler: IOA 520 gives 520 / 250
                    // = 2. Objects whose range holds no configured address produce nothing.
                    var rangeIndex = io.ObjectAddress / ITEMS_PER_RANGE;
                    if (IOARanges.TryGetValue(rangeIndex, out var range))
                    {
                        // Map only sees the addresses in this object's range, not the whole
                        // address map.
                        result.AddRange(MonIEC60870Utils.Map<TDriverBundle, TDevice>(info, io, arrivalTimeUtc, range));
                    }
                }
                catch (ASDUParsingException)
                {
                }
            }

            return result.ToArray();
        }

        protected int GetCurrentLinkAddress(TDevice device)
        {
            // Only IEC 104 devices yield a link address here; any other device type throws
            // NotSupportedException.
            if (device is IMonIEC104DevicePrototype deviceState)
            {
                return 0; //IEC104不管什么地址都是0,
            }
            else
            {
                throw new NotSupportedException();
            }
        }
    }
}
