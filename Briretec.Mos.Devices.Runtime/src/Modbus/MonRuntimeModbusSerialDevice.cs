/*
 * Runtime view of a serial Modbus primary device, carrying seven serial-line design settings as
 * runtime properties. The constructor builds one projection per setting from the creator's
 * property metadata. Each snapshot update lets the base class refresh first and then pushes the
 * current prototype's values into those projections. FillProperties publishes the same projections
 * after the base ones, and RegisterServices adds the serial channel and diagnostic services. Two
 * static helpers translate the model's parity and stop-bit enums into System.IO.Ports values.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Runtime;
using Briretec.Mos.Devices.Runtime.Modbus.Services;
using System;
using System.IO.Ports;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Devices.Runtime.Modbus
{
    public class MonRuntimeModbusSerialDevice
        : MonRuntimeModbusPrimaryDevice<
            MonModbusSerialDevicePrototype,
            MonModbusSerialDriverBundle>, IMonRuntimeModbusSerialDevice
    {
        #region Fields

        /// <summary>
        /// Each field is built once in the constructor and never reassigned; its value changes only
        /// through UpdateSnapshotCore.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _baudRate;
        private readonly MonRuntimeSimpleDesignProperty _parity;
        private readonly MonRuntimeSimpleDesignProperty _numberOfDataBits;
        private readonly MonRuntimeSimpleDesignProperty _stopBits;
        private readonly MonRuntimeSimpleDesignProperty _comId;
        private readonly MonRuntimeSimpleDesignProperty _transmissionMode;
        private readonly MonRuntimeSimpleDesignProperty _retries;
        #endregion

        #region Constructors

        public MonRuntimeModbusSerialDevice(IMonModbusDevice creator) : base(creator)
        {
            // Property metadata is looked up on the design-time MonModbusSerialDevice type, not on
            // the prototype, so the projection shows the designer's property description.
            var baudRatePi = creator.GetPropertyInfo<MonModbusSerialDevice>(x=> x.BaudRate);
            // The projection is bound to this runtime object, which owns it.
            _baudRate = MonMosUtils.CreateDesignPropertyProjection(this, baudRatePi);
            
            var parityPi = creator.GetPropertyInfo<MonModbusSerialDevice>(x=> x.Parity);
            _parity = MonMosUtils.CreateDesignPropertyProjection(this, parityPi);
            
            var numberOfDataBitsPi = creator.GetPropertyInfo<MonModbusSerialDevice>(x=> x.NumberOfDataBits);
            _numberOfDataBits = MonMosUtils.CreateDesignPropertyProjection(this, numberOfDataBitsPi);
            
            var stopBitsPi = creator.GetPropertyInfo<MonModbusSerialDevice>(x=> x.StopBits);
            _stopBits = MonMosUtils.CreateDesignPropertyProjection(this, stopBitsPi);
            
            var comIdPi = creator.GetPropertyInfo<MonModbusSerialDevice>(x=> x.ComId);
            _comId = MonMosUtils.CreateDesignPropertyProjection(this, comIdPi);
            
            var transmissionModePi = creator.GetPropertyInfo<MonModbusSerialDevice>(x=> x.TransmissionMode);
            _transmissionMode = MonMosUtils.CreateDesignPropertyProjection(this, transmissionModePi);
            
            var retriesPi = creator.GetPropertyInfo<MonModbusSerialDevice>(x=> x.Retries);
            _retries = MonMosUtils.CreateDesignPropertyProjection(this, retriesPi);
        }

        #endregion

        #region Methods

        protected override void UpdateSnapshotCore(IMonModbusDevice creator,
            MonModbusSerialDevicePrototype prevPrototype, MonModbusSerialDevicePrototype curPrototype)
        {
            // The base update runs first, so inherited properties are refreshed before the serial
            // ones; only the current prototype feeds the values below.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            
            _baudRate.UpdateValue(curPrototype.BaudRate);
            _parity.UpdateValue(curPrototype.Parity);
            _numberOfDataBits.UpdateValue(curPrototype.NumberOfDataBits);
            _stopBits.UpdateValue(curPrototype.StopBits);
            _comId.UpdateValue(curPrototype.ComId);
            _transmissionMode.UpdateValue(curPrototype.TransmissionMode);
            _retries.UpdateValue(curPrototype.Retries);
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // Base properties come first, so the serial settings follow them in the collection.
            base.FillProperties(properties);
            
            properties.Add(_baudRate);
            properties.Add(_parity);
            properties.Add(_numberOfDataBits);
            properties.Add(_stopBits);
            properties.Add(_comId);
            properties.Add(_transmissionMode);
            properties.Add(_retries);
        }

        /// <summary>
        /// Maps each defined MonParity member one-to-one, for example MonParity.Even to
        /// Parity.Even.
        /// </summary>
        public static Parity ConvertParity(MonParity parity)
        {
            switch (parity)
            {
                case MonParity.None:
                    return Parity.None;
                case MonParity.Odd:
                    return Parity.Odd;
                case MonParity.Even:
                    return Parity.Even;
                case MonParity.Mark:
                    return Parity.Mark;
                case MonParity.Space:
                    return Parity.Space;
                default:
                    // Any value outside the five handled members, such as an integer cast to
                    // MonParity, throws and carries the offending value.
                    throw new ArgumentOutOfRangeException(nameof(parity), parity, null);
            }
        }

        /// <summary>
        /// Only One, OnePointFive and Two are mapped, so StopBits.None is never returned.
        /// </summary>
        public static StopBits ConvertStopBits(MonStopBits stopBits)
        {
            switch (stopBits)
            {
                case MonStopBits.One:
                    return StopBits.One;
                case MonStopBits.OnePointFive:
                    return StopBits.OnePointFive;
                case MonStopBits.Two:
                    return StopBits.Two;
                default:
                    // Unhandled values throw ArgumentOutOfRangeException with the rejected value
                    // attached.
                    throw new ArgumentOutOfRangeException(nameof(stopBits), stopBits, null);
            }
        }
        
        #endregion

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            // The serial channel and diagnostic services are registered after those of the base
            // class.
            base.RegisterServices(services);
            
            services.Register(new MonModbusSerialChannelService(this));
            services.Register(new MonModbusSerialDiagnosticService(this));
        }
    }
}
