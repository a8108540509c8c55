using Briretec.Mos.Core.Devices ;
using Briretec.Mos.Core.ObjectModel ;
using Briretec.Mos.Core.Properties ;
using Newtonsoft.Json ;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    ///     <para>
    ///         This class encapsulates a serial Modbus device prototype which is not bound to
    ///         any network or device structure.
    ///     </para>
    ///     <para>
    ///         Prototypes provide a trivial mechanism for collecting initialization information
    ///         and passing it to classes that take ownership of it's properties - this has been
    ///         done in an effort to ensures collections and other stateful properties are never
    ///         exposed for unintended uses.
    ///     </para>
    ///     <para>
    ///         Prototypes also provide a clean mechanism for decoupling the relationship between
    ///         initialization information and the objects that consume it: conversion to and from
    ///         JSON declarations becomes a simple, clean, and easy process.
    ///     </para>
    /// </summary>
    public class MonModbusSerialDevicePrototype : MonPrimaryModbusDevicePrototype<MonModbusSerialDevice>, IMonModbusSerialDevicePrototype
    {
        #region Constructors

        internal MonModbusSerialDevicePrototype(
            [NotNull]MonModbusSerialDevice original, 
            MonPrototypeSettings settings
            ) : base(original,settings)
        {
            // Every serial setting is copied from the live device, so the prototype carries the
            // same values even after that device changes or is removed.
            BaudRate = original.BaudRate;
            Parity = original.Parity;
            NumberOfDataBits = original.NumberOfDataBits;
            StopBits = original.StopBits;
            ComId = original.ComId;
            TransmissionMode = original.TransmissionMode;
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when reading a declaration; the serial properties
        /// are then set through their public setters, so any left out of the JSON keep their
        /// defaults (zero, the first enum value, or null for ComId).
        /// </summary>
        [JsonConstructor]
        private MonModbusSerialDevicePrototype(
            MonTextId originalId, 
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings
            )
            : base(originalId, childPrototypes, settings) {}
        #endregion Constructors
        //---------------------
        #region Methods
        protected override MonModbusSerialDevice CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The cast assumes the owner also implements IMonDeviceGroupInternal; an owner that
            // does not will throw InvalidCastException here.
            return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonModbusSerialDevice>(newId, options);
        }

		protected override void Fill(MonModbusSerialDevice device)
        {
            // The base fill runs first so that inherited settings are applied before the serial
            // ones, and a base class that writes a serial property will have that value replaced.
            base.Fill(device);

            device.BaudRate = BaudRate;
            device.Parity = Parity;
            device.NumberOfDataBits = NumberOfDataBits;
            device.StopBits = StopBits;
            // ComId is assigned as it stands, so a null or unknown port name is passed on to the
            // new device unchecked.
            device.ComId = ComId;
            device.TransmissionMode = TransmissionMode;
        }
		#endregion Methods
        //-----------------
        #region Public Properties
        public int BaudRate
        {
            // No validation is done here; a zero or negative baud rate or data bit count is stored
            // and later copied into a device by Fill.
            get => baudRate;
            set => baudRate = value;
        }

        public MonParity Parity
        {
            get => parity;
            set => parity = value;
        }

        public int NumberOfDataBits
        {
            get => numberOfDataBits;
            set => numberOfDataBits = value;
        }

        public MonStopBits StopBits
        {
            get => stopBits;
            set => stopBits = value;
        }

        public string ComId
        {
            get => comId;
            set => comId = value;
        }
        public MonModbusSerialTransmissionMode TransmissionMode
        {
            get => transmissionMode;
            set => transmissionMode = value;
        }
        #endregion Public Properties
        #region Private Fields
        int baudRate;
        MonParity parity;
        int numberOfDataBits;
        MonStopBits stopBits;
        string comId;
        MonModbusSerialTransmissionMode transmissionMode;
        #endregion Private Fields
    }
}
