using System.ComponentModel;
using System.Linq;
using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Common;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.Modbus.SubDevices;
using Briretec.Mos.Devices.Modbus.Validation;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// Represents primary modbus device with generic types
    /// </summary>
    [MonObjectMetadata(typeof(MonDeviceMetadata), "ModbusPrimaryProperties")]
    public abstract class MonPrimaryModbusDevice<TRuntime, TPrototype>
        : MonModbusDevice<
        IMonDeviceGroup, 
        TRuntime,
        TPrototype, 
        MonModbusSubDeviceCollection,
        MonModbusSubDevice
    >, IMonPrimaryModbusDevice where TRuntime : IMonRuntimeDeviceBase
      where TPrototype : IMonPrimaryModbusDevicePrototype
    {

        #region Fields

        /// <summary>
        /// Default value for <see cref="OperationMode"/> property
        /// </summary>
        public const MonModbusOperationMode DEFAULT_OPERATION_MODE = MonModbusOperationMode.Master;

        /// <summary>
        /// Default value for <see cref="WriteHandling"/> property
        /// </summary>
        public const MonWriteHandlingType DEFAULT_WRITE_HANDLING = MonWriteHandlingType.Immediately;

        /// <summary>
        /// Display name of the <see cref="OperationMode"/> property
        /// </summary>
        public const string OPERATION_MODE_DISPLAY_NAME = "Operation Mode";

        /// <summary>
        /// Display name of the <see cref="WriteHandling"/> property
        /// </summary>
        public const string WRITE_HANDLING_DISPLAY_NAME = "Write handling";

        /// <summary>
        /// Stores property value for a number of retries to do if a device is offline.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Retries) })]
        private int _retries = 3;

        /// <summary>
        /// Stores property value for a <see cref="OperationMode"/> device property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(OperationMode) })]
        private MonModbusOperationMode _operationMode;

        /// <summary>
        /// Stores property value for a <see cref="WriteHandling"/> device property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(WriteHandling) })]
        private MonWriteHandlingType _writeHandling;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Leaves _operationMode at the enum's default and _writeHandling at its default; nothing
        /// here applies DEFAULT_OPERATION_MODE or DEFAULT_WRITE_HANDLING.
        /// </summary>
        protected MonPrimaryModbusDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Assigns the field directly, so passing Slave here neither disables polling nor updates
        /// tag access the way the OperationMode setter does.
        /// </summary>
        protected MonPrimaryModbusDevice(MonTextId id, MonObjectStamp stamp, MonModbusSubDevice[] subDevices, MonModbusOperationMode operationMode) 
            : base(id, stamp, subDevices)
        {
            this._operationMode = operationMode;
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Gets and sets value of Modbus device <see cref="MonModbusOperationMode"/> mode
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName(OPERATION_MODE_DISPLAY_NAME)]
        [MonModbusOperationModeValidation(FieldName = OPERATION_MODE_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        public MonModbusOperationMode OperationMode
        {
            get => _operationMode;
            set
            {
                // Only a switch to Slave changes polling; switching back to Master leaves
                // PollingMode and sub-device polling as they are.
                if (value == MonModbusOperationMode.Slave)
                {
                    PollingMode = MonPollingMode.Disabled;
                    // Children that are not IMonModbusDevice are skipped and keep their polling
                    // mode.
                    foreach (var subDevice in this.GetChildItems().OfType<IMonModbusDevice>())
                    {
                        subDevice.PollingMode = MonPollingMode.Disabled;
                    }
                }
                
                // Polling is disabled before the mode is stored, so the new mode is stored only
                // after every device has accepted the change.
                _operationMode = value;
                ((IMonModbusDeviceInternal)this).SetCorrectTagAccess(_operationMode);
            }
        }

        /// <summary>
        /// Gets or sets a number of retries to do if a device is offline
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Retries")]
        [MonIntGreaterThanValidation(Second = 0, FieldName = "Retries")]
        [MonIntLessThanValidation(Second = 10, FieldName = "Retries")]
        [Category("General")]
        [MonSubCategory("Timing")]
        public int Retries
        {
            // The range comes from the validation attributes: greater than 0 and less than 10, so
            // 1 to 9 inclusive; the field starts at 3.
            get => _retries;
            // The setter does no range check of its own; values outside 1 to 9 are rejected only
            // where the validation attributes are applied.
            set => _retries = value;
        }

        /// <summary>
        /// Gets and sets value of <see cref="MonWriteHandlingType"/> for device
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Write handling")]
        public MonWriteHandlingType WriteHandling
        {
            // This property carries no validation, category or sub-category attributes, unlike
            // OperationMode and Retries.
            get => _writeHandling;
            set => _writeHandling = value;
        }

        #endregion //Properties

    }
}
