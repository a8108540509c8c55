/*
 * Mirrors twelve Modbus design settings of the creator as runtime properties and maps poll
 * read/write errors to communication exceptions by channel type. It also registers the Modbus
 * obtain and write services. The constructor builds each projection, FillProperties publishes it,
 * and UpdateSnapshotCore refreshes it from the current prototype. A new setting must be added in
 * all three places to appear and stay current.
 */
using Briretec.Common.Errors;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Dispatchers;
using Briretec.Mos.Devices.Runtime.Modbus.Services;
using System;
using System.IO;


namespace Briretec.Mos.Devices.Runtime.Modbus
{
    public abstract class MonRuntimeModbusDevice<TDevice, TDriver> : MonRuntimeByteBlockDevice<IMonModbusDevice, TDevice, MonModbusDataAddressPrototype, MonModbusObtainer<TDriver, TDevice>, TDriver>
        where TDevice : IMonDevicePrototype, IMonModbusDevicePrototype
        where TDriver : IMonModbusDriverBundle
    {
        /// <summary>
        /// Each field is one projection of a creator property, created once in the constructor;
        /// afterwards only its value changes, through UpdateValue.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _useBigEndianByteOrder;
        private readonly MonRuntimeSimpleDesignProperty _firstWordLowIn32Bit;
        private readonly MonRuntimeSimpleDesignProperty _useFunction06ForSingleRegisterWrites;
        private readonly MonRuntimeSimpleDesignProperty _useFunction05ForSingleCoilWrites;
        private readonly MonRuntimeSimpleDesignProperty _outputCoilsBlockSize;
        private readonly MonRuntimeSimpleDesignProperty _inputCoilsBlockSize;
        private readonly MonRuntimeSimpleDesignProperty _internalRegistersBlockSize;
        private readonly MonRuntimeSimpleDesignProperty _holdingRegistersBlockSize;
        private readonly MonRuntimeSimpleDesignProperty _slaveId;
        private readonly MonRuntimeSimpleDesignProperty _reverseBitOrdering;
        private readonly MonRuntimeSimpleDesignProperty _firstDwordLowIn64Bit;
        private readonly MonRuntimeSimpleDesignProperty _swapBytesInString;

        /// <summary>
        /// For each setting, the PropertyInfo is taken from the creator through a member lambda and
        /// turned into a design property projection. The lambdas are checked against
        /// IMonModbusDevice at compile time, so renaming a property there breaks this code at build
        /// time.
        /// </summary>
        protected MonRuntimeModbusDevice(IMonModbusDevice creator) : base(creator)
        {
            var useBigEndianByteOrderPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.UseBigEndianByteOrder);
            _useBigEndianByteOrder = this.CreateDesignPropertyProjection(useBigEndianByteOrderPropInfo);

            var firstWordLowIn32BitPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.FirstWordLowIn32Bit);
            _firstWordLowIn32Bit = this.CreateDesignPropertyProjection(firstWordLowIn32BitPropInfo);

            var useFunction06ForSingleRegisterWritesPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.UseFunction06ForSingleRegisterWrites);
            _useFunction06ForSingleRegisterWrites = this.CreateDesignPropertyProjection(useFunction06ForSingleRegisterWritesPropInfo);

            var useFunction05ForSingleCoilWritesPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.UseFunction05ForSingleCoilWrites);
            _useFunction05ForSingleCoilWrites = this.CreateDesignPropertyProjection(useFunction05ForSingleCoilWritesPropInfo);

            var outputCoilsBlockSizePropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.OutputCoilsBlockSize);
            _outputCoilsBlockSize = this.CreateDesignPropertyProjection(outputCoilsBlockSizePropInfo);

            var inputCoilsBlockSizePropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.InputCoilsBlockSize);
            _inputCoilsBlockSize = this.CreateDesignPropertyProjection(inputCoilsBlockSizePropInfo);

            var internalRegistersBlockSizePropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.InternalRegistersBlockSize);
            _internalRegistersBlockSize = this.CreateDesignPropertyProjection(internalRegistersBlockSizePropInfo);

            var holdingRegistersBlockSizePropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.HoldingRegistersBlockSize);
            _holdingRegistersBlockSize = this.CreateDesignPropertyProjection(holdingRegistersBlockSizePropInfo);

            var slaveIdPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.SlaveId);
            _slaveId = this.CreateDesignPropertyProjection(slaveIdPropInfo);

            var reverseBitOrderingPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.ReverseBitOrdering);
            _reverseBitOrdering = this.CreateDesignPropertyProjection(reverseBitOrderingPropInfo);

            var firstDwordLowIn64BitPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.FirstDwordLowIn64Bit);
            _firstDwordLowIn64Bit = this.CreateDesignPropertyProjection(firstDwordLowIn64BitPropInfo);

            var swapBytesInStringPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.SwapBytesInString);
            _swapBytesInString = this.CreateDesignPropertyProjection(swapBytesInStringPropInfo);
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // Base properties are added first, so these twelve follow them in the collection, and
            // derived classes that call this base add theirs after these.
            base.FillProperties(properties);

            properties.Add(_useBigEndianByteOrder);
            properties.Add(_firstWordLowIn32Bit);
            properties.Add(_useFunction06ForSingleRegisterWrites);
            properties.Add(_useFunction05ForSingleCoilWrites);
            properties.Add(_outputCoilsBlockSize);
            properties.Add(_inputCoilsBlockSize);
            properties.Add(_internalRegistersBlockSize);
            properties.Add(_holdingRegistersBlockSize);
            properties.Add(_slaveId);
            properties.Add(_reverseBitOrdering);
            properties.Add(_firstDwordLowIn64Bit);
            properties.Add(_swapBytesInString);
        }

        protected override void UpdateSnapshotCore(IMonModbusDevice creator, TDevice prevPrototype, TDevice curPrototype)
        {
            // Only curPrototype is read here; prevPrototype is just passed to the base, so every
            // setting is rewritten on each update whether it changed or not.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            _useBigEndianByteOrder.UpdateValue(curPrototype.UseBigEndianByteOrder);
            _firstWordLowIn32Bit.UpdateValue(curPrototype.FirstWordLowIn32Bit);
            _useFunction06ForSingleRegisterWrites.UpdateValue(curPrototype.UseFunction06ForSingleRegisterWrites);
            _useFunction05ForSingleCoilWrites.UpdateValue(curPrototype.UseFunction05ForSingleCoilWrites);
            _outputCoilsBlockSize.UpdateValue(curPrototype.OutputCoilsBlockSize);
            _inputCoilsBlockSize.UpdateValue(curPrototype.InputCoilsBlockSize);
            _internalRegistersBlockSize.UpdateValue(curPrototype.InternalRegistersBlockSize);
            _holdingRegistersBlockSize.UpdateValue(curPrototype.HoldingRegistersBlockSize);
            _slaveId.UpdateValue(curPrototype.SlaveId);
            _reverseBitOrdering.UpdateValue(curPrototype.ReverseBitOrdering);
            _firstDwordLowIn64Bit.UpdateValue(curPrototype.FirstDwordLowIn64Bit);
            _swapBytesInString.UpdateValue(curPrototype.SwapBytesInString);
        }

        /// <summary>
        /// Decides which poll errors are rethrown as MonCommunicationException with x as the inner
        /// exception. Any error not matched falls through, and the method returns without throwing.
        /// It is sealed, so derived devices cannot change this mapping.
        /// </summary>
        public sealed override void PollReadWriteErrorInterceptor(Exception x)
        {
            if (Gcs.IsChannel<MonRuntimeModbusTcpDevice>())
            {
                var c = Gcs.ChannelPrototype<IMonModbusTcpDevicePrototype>();
                // On a TCP channel, a timeout is ignored when CloseTcpSocket is false; when it is
                // true, the timeout goes on to the communication-error check below.
                if (x is TimeoutException)
                {
                    if (!c.CloseTcpSocket)
                    {
                        return;
                    }
                }
                // Example: a TimeoutException with CloseTcpSocket true is wrapped only if
                // IsTcpCommunicationError accepts it. Any exception it rejects returns without a
                // throw.
                if (MonRuntimeModbusUtils.IsTcpCommunicationError(x))
                {
                    throw new MonCommunicationException(String.Empty, x, true);
                }
            }
            else if (Gcs.IsChannel<MonRuntimeModbusSerialDevice>())
            {
                // On serial channels, only these six exception types are wrapped; any other type,
                // such as ArgumentException, returns without throwing.
                if (x is UnauthorizedAccessException || x is InvalidOperationException || x is IOException || x is MonBadMessageException || x is FormatException || x is FileNotFoundException)
                {
                    throw new MonCommunicationException(String.Empty, x, true);
                }
            }
            else
            {
                // A channel that is neither a Modbus TCP nor a Modbus serial device throws
                // NotSupportedException, whatever exception was passed in.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The value is fixed for every Modbus device, since the override is sealed.
        /// </summary>
        public sealed override String FeatureBase => "modbus";

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            // Base services are registered first; the obtain and write services then receive this
            // device, typed with the same driver and prototype parameters.
            base.RegisterServices(services);

            services.Register(new MonModbusObtainService<TDriver, TDevice>(this));
            services.Register(new MonModbusWriteService<TDriver, TDevice>(this));
        }
    }
}
