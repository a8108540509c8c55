/*
 * Groups the IEC 60870 monitor-direction addresses of one ASDU category and recognises incoming
 * type IDs of that category. The category is fixed at construction and drives three checks.
 * CheckIsTokenCore claims only monitor addresses whose ASDU type equals it. IsScanMatchedAsdu
 * accepts that category's plain and time-tagged type IDs. GetKeyByAddress keys each address by IOA
 * plus ASDU type, and CreateBlock gives the same function to each new block.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.Runtime.IEC60870.Blocks;
using Briretec.Mos.Devices.Runtime.IEC60870.Connections;
using lib60870.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Dispatchers
{
    public sealed class MonIec60870MonitorController<TDriverBundle, TDevice> :
        MonIEC60870Controller<TDriverBundle, TDevice>
        where TDriverBundle : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        private readonly MonMonitorASDUType _asduType;

        public MonIec60870MonitorController(MonMonitorASDUType asduType, uint updateRate,
            IMonRuntimeBlockDevice owner) : base(updateRate, owner)
        { _asduType = asduType; }

        protected override void CheckIsTokenCore(IMonIOADataAddressPrototype address, MonImmutableTrue signal)
        {
            // Addresses of another kind or another ASDU type leave the signal untouched.
            if (address is IMonMonitorDataAddressPrototype a && a.ASDUType == _asduType)
            { signal.TurnOn(); }
        }

        protected override MonCapacityAddressBlock<TDriverBundle, IMonIOADataAddressPrototype, TDevice, MonIEC60870BlockKey>
            CreateBlock(IDictionary<IMonIOADataAddressPrototype, MonBlockAddressInfo> addresses)
        {
            return new MonIEC60870MonitorBlock<TDriverBundle, TDevice>(addresses, GetKeyByAddress);
        }

        public override MonIEC60870BlockKey GetKeyByAddress(IMonIOADataAddressPrototype prototype)
        {
            // This is a direct cast, so a prototype that is not a monitor address throws
            // InvalidCastException instead of producing a key.
            IMonMonitorDataAddressPrototype monitor = (IMonMonitorDataAddressPrototype)prototype;
            // For example, IOA 100 with SinglePoint becomes key (100, the enum's integer value),
            // so one IOA used under two ASDU types yields two distinct keys.
            return new MonIEC60870BlockKey(monitor.IOA, (int)monitor.ASDUType);
        }

        /// <summary>
        /// No custom key ordering is supplied.
        /// </summary>
        public override IComparer<MonIEC60870BlockKey> KeyComparer { get => null; }

        protected override bool IsScanMatchedAsdu(TypeID typeId)
        {
            // Each category accepts three type IDs: the form without a time tag, the short
            // time-tag form, and the CP56Time2a form. For normalized, scaled and short-float
            // measurements, the CP56Time2a forms are M_ME_TD_1, M_ME_TE_1 and M_ME_TF_1.
            switch (_asduType)
            {
                case MonMonitorASDUType.SinglePoint:
                {
                    return typeId == TypeID.M_SP_NA_1 || typeId == TypeID.M_SP_TA_1 || typeId == TypeID.M_SP_TB_1;
                }
                case MonMonitorASDUType.DoublePoint:
                {
                    return typeId == TypeID.M_DP_NA_1 || typeId == TypeID.M_DP_TA_1 || typeId == TypeID.M_DP_TB_1;
                }
                case MonMonitorASDUType.StepPosition:
                {
                    return typeId == TypeID.M_ST_NA_1 || typeId == TypeID.M_ST_TA_1 || typeId == TypeID.M_ST_TB_1;
                }
                case MonMonitorASDUType.Bitstring32:
                {
                    return typeId == TypeID.M_BO_NA_1 || typeId == TypeID.M_BO_TA_1 || typeId == TypeID.M_BO_TB_1;
                }
                case MonMonitorASDUType.MeasuredNormalized:
                {
                    return typeId == TypeID.M_ME_NA_1 || typeId == TypeID.M_ME_TA_1 || typeId == TypeID.M_ME_TD_1;
                }
                case MonMonitorASDUType.MeasuredScaled:
                {
                    return typeId == TypeID.M_ME_NB_1 || typeId == TypeID.M_ME_TB_1 || typeId == TypeID.M_ME_TE_1;
                }
                case MonMonitorASDUType.MeasuredShortFloat:
                {
                    return typeId == TypeID.M_ME_NC_1 || typeId == TypeID.M_ME_TC_1 || typeId == TypeID.M_ME_TF_1;
                }
                case MonMonitorASDUType.IntegratedTotals:
                {
                    return typeId == TypeID.M_IT_NA_1 || typeId == TypeID.M_IT_TA_1 || typeId == TypeID.M_IT_TB_1;
                }
            }

            // This is reached for any enum value without a case, including integers cast to the
            // enum outside its defined members.
            throw new ArgumentOutOfRangeException();
        }
    }
}
