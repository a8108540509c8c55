/*
 * Abstract device base that holds two item limits, one for read operations and one for write
 * operations, each a plain settable property backed by a field. The context constructor fills both
 * limits from abstract defaults that each subclass supplies. The JSON constructor does not apply
 * those defaults, so both fields start at zero unless later set.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// Device which limits the number of items that can be accessed at once
    /// (eg read capacity per request).
    /// </summary>
    [MonObjectMetadata(typeof(MonObjectMetadata), "CapacityDeviceProperties", null)]
    public abstract class MonCapacityDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, TAddress>
        : MonDeviceBase<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, TAddress>
        , IMonCapacityDevice

        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeDeviceBase
        where TPrototype : IMonDevicePrototype, IMonCommonCapacityDevice
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonSubDevice
        where TAddress : IMonDataAddressBase
    {
        #region Fields
        [MonAspectSettings(RelatedProperties = new [] { nameof(ItemsPerRequest) })]
        private int _itemsPerRequest;

        [MonAspectSettings(RelatedProperties = new [] { nameof(ItemsPerWrite) })]
        private int _itemsPerWrite;
        #endregion

        #region Constructors
        protected MonCapacityDevice(
                IMonContext context,
                MonTextId id,
                MonInstanceOptions options) 
            : base(context, id, options)
        {
            // These calls reach the virtual setters and abstract default getters before any
            // derived constructor body runs. Overrides must therefore not rely on fields that a
            // subclass sets in its own constructor.
            ItemsPerRequest = DefaultItemsPerRead;
            ItemsPerWrite = DefaultItemsPerWrite;
        }
        
        /// <summary>
        /// No defaults are applied here, so a limit absent from the JSON stays at zero rather than
        /// the subclass default.
        /// </summary>
        [JsonConstructor]
        protected MonCapacityDevice(MonTextId id, MonObjectStamp stamp, TSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        
        }
        #endregion

        #region Properties
        /// <summary>
        /// Maximum items per read operation.
        /// </summary>
        [Category("Blocks")]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        public virtual int ItemsPerRequest
        {
            get { return _itemsPerRequest; }
            // The value is stored without a range check, so zero or negative limits are kept as
            // given.
            set { _itemsPerRequest = value; }
        }
        
        /// <summary>
        /// Maximum items per write operation.
        /// </summary>
        [Category("Blocks")]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        public virtual int ItemsPerWrite
        {
            get { return _itemsPerWrite; }
            set { _itemsPerWrite = value; }
        }
        #endregion

        #region Internal Definitions
        /// <summary>
        /// Only the context constructor reads these defaults, once per instance.
        /// </summary>
        protected abstract int DefaultItemsPerRead { get; }
        protected abstract int DefaultItemsPerWrite { get; }
        #endregion
    }
}
