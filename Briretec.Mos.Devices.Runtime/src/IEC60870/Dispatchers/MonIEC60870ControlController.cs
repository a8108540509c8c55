/*
 * Handles command-direction IEC 60870 points of one command kind, chosen when the controller is
 * built. It claims only control-data addresses as its tokens. It groups them into control blocks
 * keyed by IOA and ASDU type. A received ASDU counts for a scan only when its type ID is the plain
 * or CP56Time2a-timestamped form of that command kind.
 */
using System;
using System.Collections.Generic;
using lib60870.CS101;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.Runtime.IEC60870.Blocks;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Dispatchers
{
    public sealed class MonIEC60870ControlController<TDriverBundle, TDevice> : MonIEC60870Controller<TDriverBundle, TDevice>
        where TDriverBundle : MonIEC60870DriverBundle 
        where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// Command family this controller serves, fixed at construction; IsScanMatchedAsdu reads it
        /// to filter incoming type IDs.
        /// </summary>
        private readonly MonControlASDUType _asduType;

        public MonIEC60870ControlController(uint updateRate, IMonRuntimeBlockDevice owner, MonControlASDUType asduType)
            : base(updateRate, owner)
        {
            _asduType = asduType;
        }

        protected override void CheckIsTokenCore(IMonIOADataAddressPrototype address, MonImmutableTrue signal)
        {
            // Only control-data addresses switch the signal on; any other IOA address leaves it as
            // it was.
            if (address is IMonControlDataAddressPrototype)
            {
                signal.TurnOn();
            }
        }

        protected override MonCapacityAddressBlock<TDriverBundle, IMonIOADataAddressPrototype, TDevice, MonIEC60870BlockKey> CreateBlock(IDictionary<IMonIOADataAddressPrototype, MonBlockAddressInfo> addresses)
        {
            // The block gets GetKeyByAddress, so it derives each address's key the same way this
            // controller does.
            return new MonIEC60870ControlBlock<TDriverBundle, TDevice>(addresses, GetKeyByAddress);
        }

        public override MonIEC60870BlockKey GetKeyByAddress(IMonIOADataAddressPrototype prototype)
        {
            // A prototype that is not an IMonControlDataAddressPrototype makes this cast throw
            // InvalidCastException.
            var address = (IMonControlDataAddressPrototype)prototype;
            // The key pairs the IOA with the numeric ASDU type. IOA 100 configured as both a
            // single and a double command therefore yields two distinct keys.
            return new MonIEC60870BlockKey(address.IOA, (int)address.ASDUType);
        }

        public override IComparer<MonIEC60870BlockKey> KeyComparer => null;

        protected override bool IsScanMatchedAsdu(TypeID typeId)
        {
            // Each case accepts exactly two type IDs: the command without a time tag and its
            // CP56Time2a form. An enum value not listed here throws ArgumentOutOfRangeException on
            // the first check, not when the controller is built.
            switch (_asduType)
            {
                case MonControlASDUType.SingleCommand:
                    return typeId == TypeID.C_SC_NA_1 || typeId == TypeID.C_SC_TA_1; //单点命令
                case MonControlASDUType.DoubleCommand:
                    return typeId == TypeID.C_DC_NA_1 || typeId == TypeID.C_DC_TA_1; //双点命令
                case MonControlASDUType.StepPosition:
                    return typeId == TypeID.C_RC_NA_1 || typeId == TypeID.C_RC_TA_1; //步调节命令
                case MonControlASDUType.SetpointNormalized:
                    return typeId == TypeID.C_SE_NA_1 || typeId == TypeID.C_SE_TA_1; //设定值命令, 归一化值
                case MonControlASDUType.SetpointScaled:
                    return typeId == TypeID.C_SE_NB_1 || typeId == TypeID.C_SE_TB_1; //设定值命令, 标度化值
                case MonControlASDUType.SetpointShort:
                    return typeId == TypeID.C_SE_NC_1 || typeId == TypeID.C_SE_TC_1; //设定值命令, 短浮点数
                case MonControlASDUType.Bitstring:
                    return typeId == TypeID.C_BO_NA_1 || typeId == TypeID.C_BO_TA_1; //比特串命令
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
