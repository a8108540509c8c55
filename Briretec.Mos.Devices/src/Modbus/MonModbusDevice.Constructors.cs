using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using PostSharp.Patterns.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Tags;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// Class used for Modbus protocol devices.
    /// </summary>
    public abstract partial class MonModbusDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> : MonDeviceBase<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, MonModbusDataAddress>, 
        IMonModbusDeviceInternal
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeDeviceBase
        where TPrototype : IMonDevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonSubDevice
    {
        #region private fields

        /// <summary>
        /// One parser per device; every address text goes through ParseAddressCore into it.
        /// </summary>
        private readonly MonModbusDataAddressParser _parser = new MonModbusDataAddressParser();

        #endregion

        #region Constructors

        /// <summary>
        /// A new device starts with the largest block sizes and the slave id by default that
        /// MonModbusUtils gives.
        /// </summary>
        protected MonModbusDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            _outputCoilsCount = MonModbusUtils.DEFAULT_OUTPUT_COILS_BLOCK_SIZE;
            _inputCoilsCount = MonModbusUtils.DEFAULT_INPUT_COILS_BLOCK_SIZE;
            _internalRegistersCount = MonModbusUtils.DEFAULT_INTERNAL_REGISTERS_BLOCK_SIZE;
            _holdingRegistersCount = MonModbusUtils.DEFAULT_HOLDING_REGISTERS_BLOCK_SIZE;
            _slaveId = MonModbusUtils.DEFAULT_SLAVE_ID;
        }

        /// <summary>
        /// Restores a device from its id and stamp with its sub-devices; the settings are set
        /// afterwards.
        /// </summary>
        protected MonModbusDevice(MonTextId id, MonObjectStamp stamp, TSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        #endregion

        #region Overrides

        protected override int DefaultRequestTimeout => DEFAULT_GENERIC_DEVICE_REQUEST_TIMEOUT;

        protected override MonWriteMode DefaultWriteMode => MonWriteMode.Default;

        protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
        {
            return _parser.Parse(str, settings);
        }

        /// <summary>
        /// The input tables are writable only while the channel works as a slave (see
        /// MonModbusUtils.IsReadOnlyOperationMode), so after a change of the operation mode the tags
        /// of this device and of its sub-devices whose address became read-only lose the Write
        /// right, as MonTag does when it is given a read-only address.
        /// </summary>
        void IMonModbusDeviceInternal.SetCorrectTagAccess(MonModbusOperationMode operationMode)
        {
            foreach (IMonPropertyReferenceInfo info in ((IMonTrackingObjectInternal) this).GetReferenceCollector())
            {
                if (info.PropertyOwner is MonTag tag && tag.DataAddress != null && tag.DataAddress.IsReadOnly
                    && tag.AccessRights.HasFlag(MonTagAccessRights.Write))
                {
                    tag.AccessRights &= ~MonTagAccessRights.Write;
                }
            }

            foreach (var subDevice in SubDevices.OfType<IMonModbusDeviceInternal>())
            {
                subDevice.SetCorrectTagAccess(operationMode);
            }
        }

        #endregion
    }
}
