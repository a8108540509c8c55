/*
 * Describes a Modbus device reached over a serial line, holding its port settings: baud rate,
 * parity, data bits, stop bits, port name and transmission mode. Each public setting reads and
 * writes a private auto-property. Each of those carries a MonAspectSettings attribute that names
 * its public property, so each pair is linked by name. The generic base class is given the serial
 * runtime interface and prototype type, which fix the return types of the two overrides. Those
 * overrides hand this device to a new prototype and to the runtime factory.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.Modbus.Runtime;
using Briretec.Mos.Devices.Modbus.SubDevices;

namespace Briretec.Mos.Devices.Modbus
{
    [DisplayName("Modbus Serial")]
    [MonObjectMetadata(typeof(MonDeviceMetadata), "ModbusSerialProperties", "FullModbusPropertiesOrder")]
    public class MonModbusSerialDevice : MonPrimaryModbusDevice<IMonRuntimeModbusSerialDevice, MonModbusSerialDevicePrototype>, IMonModbusSerialDevice
    {
        #region Constants

        /// <summary>
        /// Starting values of the backing properties; for example, a new device is at 9600 baud, 8
        /// data bits, port COM1 and RTU mode.
        /// </summary>
        public const int DEFAULT_BAUD_RATE = 9600;
        public const MonParity DEFAULT_PARITY = MonParity.None;
        public const int DEFAULT_NUMBER_OF_BITS = 8;
        public const MonStopBits DEFAULT_STOP_BITS = MonStopBits.OneStopBit;
        public const string DEFAULT_COM_ID = "COM1";
        public const MonModbusSerialTransmissionMode DEFAULT_TRANSMISSION_MODE = MonModbusSerialTransmissionMode.Rtu;

        /// <summary>
        /// The names of the serial settings, as the keys of the metadata tables in MonDeviceMetadata.
        /// </summary>
        public const string PropBaudRate = nameof(BaudRate);
        /// <summary>
        /// nameof makes each key follow a rename of its property, so the metadata keys and the
        /// property names stay the same text.
        /// </summary>
        public const string PropComId = nameof(ComId);
        public const string PropParity = nameof(Parity);
        public const string PropStopBits = nameof(StopBits);
        public const string PropTransmissionMode = nameof(TransmissionMode);
        public const string PropSlaveId = nameof(SlaveId);

        #endregion

        #region Constructors

        /// <summary>
        /// Passes the context, id and instance options straight to the base, with no work of its
        /// own.
        /// </summary>
        protected MonModbusSerialDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Builds a device from an id, a stamp, a sub-device array and an operation mode, all
        /// handed unchanged to the base.
        /// </summary>
        protected MonModbusSerialDevice(MonTextId id, MonObjectStamp stamp, MonModbusSubDevice[] subDevices, MonModbusOperationMode operationMode)
            : base(id, stamp, subDevices, operationMode)
        {
        }

        #endregion

        #region Overrides

        public override MonModbusSerialDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Returns a new prototype on each call, built from this device and the given settings;
            // nothing is cached here.
            return new MonModbusSerialDevicePrototype(this, settings);
        }

        protected override IMonRuntimeModbusSerialDevice GetRuntimeInstanceImpl()
        {
            // The factory is keyed by the serial runtime interface and this concrete type, and
            // receives this device as its source.
            return MonRuntimeFactory.CreateInstance<IMonRuntimeModbusSerialDevice, MonModbusSerialDevice>(this);
        }

        #endregion

        #region IMonDevice

        public override Type[] SubDeviceTypes
        {
            // A new array on each read, so a caller that changes it does not affect later reads;
            // MonModbusSubDevice is the one listed type.
            get { return new Type[] { typeof(Modbus.SubDevices.MonModbusSubDevice) }; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Marked for caller access and the UpdateDevice permission; the setter stores any int as
        /// given, with no range check here.
        /// </summary>
        [DisplayName("Baud Rate")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        /// <summary>
        /// Backing store tied to BaudRate by name in the attribute, starting at DEFAULT_BAUD_RATE.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new [] { "BaudRate" })]
        private int _baudRate
        {
            get;
            set;
        } = DEFAULT_BAUD_RATE;

        [DisplayName("Parity")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public MonParity Parity
        {
            get { return _parity; }
            set { _parity = value; }
        }

        /// <summary>
        /// Backing store for Parity; with no initializer it starts at the enum's default value.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "Parity" })]
        private MonParity _parity
        {
            get;
            set;
        }

        [DisplayName("Data Bits")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public int NumberOfDataBits
        {
            get { return _numberOfDataBits; }
            set { _numberOfDataBits = value; }
        }

        /// <summary>
        /// Backing store for NumberOfDataBits, starting at DEFAULT_NUMBER_OF_BITS; any int is kept
        /// as given.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "NumberOfDataBits" })]
        private int _numberOfDataBits
        {
            get;
            set;
        } = DEFAULT_NUMBER_OF_BITS;

        [DisplayName("Stop Bits")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public MonStopBits StopBits
        {
            get { return _stopBits; }
            set { _stopBits = value; }
        }

        /// <summary>
        /// Backing store for StopBits; with no initializer it starts at the enum's default value.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "StopBits" })]
        private MonStopBits _stopBits
        {
            get;
            set;
        }

        [DisplayName("COM ID")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string ComId
        {
            get { return _comId; }
            set { _comId = value; }
        }

        /// <summary>
        /// Backing store for ComId, starting at DEFAULT_COM_ID; a null or empty name set through
        /// ComId is kept as given.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "ComId" })]
        private string _comId
        {
            get;
            set;
        } = DEFAULT_COM_ID;

        [DisplayName("Trans. Mode")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public MonModbusSerialTransmissionMode TransmissionMode
        {
            get { return _transmissionMode; }
            set { _transmissionMode = value; }
        }

        /// <summary>
        /// Backing store for TransmissionMode, starting at DEFAULT_TRANSMISSION_MODE, which is RTU.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "TransmissionMode" })]
        private MonModbusSerialTransmissionMode _transmissionMode
        {
            get;
            set;
        } = DEFAULT_TRANSMISSION_MODE;
        #endregion
    }
}
