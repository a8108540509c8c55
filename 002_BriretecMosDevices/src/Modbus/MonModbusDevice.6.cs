using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ComponentModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Serialization.Binary;
using Briretec.Mos.Core.Serialization.Json;
using Briretec.Mos.Core.Serialization;
using Briretec.Mos.Core.Transactions.Logging;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using PostSharp.Patterns.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// Class used for Modbus protocol devices.
    /// </summary>
    [MonObjectMetadata(typeof(MonDeviceMetadata), "ModbusBaseProperties")]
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
        /// Holds the text code page for this device. Only the field is declared in this file, so
        /// any range check or default value has to come from the other parts of this partial class.
        /// </summary>
        private int _codePage;
        /// <summary>
        /// Holds the bit-ordering flag for this device. Only its storage is shown here, so what
        /// setting it to true changes is decided by the other parts of this partial class.
        /// </summary>
        private bool _reverseBitOrdering;

        #endregion
    }
}
