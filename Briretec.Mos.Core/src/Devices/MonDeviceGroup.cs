/*
 * Keeps a group's primary devices in one collection and lets callers create, copy, move, delete
 * and clear them. The public entry points go through members marked with permission and
 * caller-access attributes, and those members reach shared static helpers or the collection
 * itself. Creation finds a type by name, checks the signature of its assembly, calls a non-public
 * constructor, adds the new device to the collection and applies defaults only to brand-new
 * objects. Change notifications from the device collection are passed on through the group's
 * ChildItemsChanged event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Validation;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices
{
    [DisplayName("Group")]
    public sealed class MonDeviceGroup : MonTextIdObject<MonDeviceManager, MonRuntimeDeviceGroup, MonDeviceGroupPrototype>, IMonDeviceGroupInternal
    {
        #region Private Data Members

        /// <summary>
        /// Assigned once in each constructor with this group as owner; ChildItemsChangedCoreHandler
        /// accepts it as the only valid sender.
        /// </summary>
        readonly MonDeviceCollection _devices;

        #endregion

        #region MonTrackingObject

        /// <summary>
        /// Base children come first and every device follows, so tracking traversal covers the
        /// group's devices as well.
        /// </summary>
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);

            if (_devices != null)
            {
                items.AddRange(_devices);
            }
        }

        /// <summary>
        /// Path changes are handled only in a client context; in any other context the notification
        /// is ignored.
        /// </summary>
        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            if (IsClientContext)
            {
                PathChangedHandler(updateSignal);
            }
        }

        #endregion

        #region IMonHierarchicalNode<IMonPrimaryDevice>

        event EventHandler<IMonCollectionChangedArgs<IMonPrimaryDevice>> DeviceCollectionChanged;
        /// <summary>
        /// The explicit add and remove forward to DeviceCollectionChanged, so interface subscribers
        /// are the ones RaiseDevicesChanged invokes.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonPrimaryDevice>> IMonHierarchicalNode<IMonPrimaryDevice>.ChildItemsChanged
        {
            add => DeviceCollectionChanged += value;
            remove => DeviceCollectionChanged -= value;
        }

        /// <summary>
        /// Gives generic hierarchy helpers, such as the move helper, the same collection instance
        /// through its interface type.
        /// </summary>
        IMonObjectCollection<MonTextId, IMonPrimaryDevice> IMonHierarchicalNodeInternal<MonTextId, IMonPrimaryDevice>.Collection => _devices;

        #endregion

        #region Event Handlers

        /// <summary>
        /// The cast holds because _devices contains only primary devices; a change from any other
        /// sender throws ArgumentException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            if (sender == _devices)
            {
                RaiseDevicesChanged((IMonCollectionChangedArgs<IMonPrimaryDevice>) e);
            }
            else
            {
                throw new ArgumentException("e");
            }
        }

        #endregion

        /// <summary>
        /// Builds the prototype from this group with the given settings; copy operations elsewhere
        /// pass MonPrototypeSettings.Deep.
        /// </summary>
        public override MonDeviceGroupPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonDeviceGroupPrototype(this, settings);
        }

        #region Private Methods

        void RaiseDevicesChanged(IMonCollectionChangedArgs<IMonPrimaryDevice> e)
        {
            // When nothing has subscribed, the null-conditional call does nothing.
            DeviceCollectionChanged?.Invoke(this, e);
        }

        #endregion

        #region Internal Static Methods

        /// <summary>
        /// The order is: check the arguments, resolve the type, check the assembly signature,
        /// instantiate, add to the collection, then apply defaults. Both public creation paths
        /// build typeName with GetShortQualifiedName, so it always names a concrete device type.
        /// </summary>
        internal static IMonPrimaryDevice CreateDeviceHelper(
            IMonContext context,
            MonDeviceCollection deviceCollection, 
            [NotNull] MonTextId id, 
            [NotNull] string typeName, 
            MonInstanceOptions options)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (typeName == null)
            {
                throw new ArgumentNullException(nameof(typeName));
            }

            // Type.GetType returns null for a name it cannot resolve, which leads to the
            // ArgumentException below instead of a load failure.
            Type type = Type.GetType(typeName);

            if (type == null)
            {
                throw new ArgumentException(string.Format(Resources.Error_Commonl_UnableToFindType, typeName));
            }

            // Only types from a Briretec-signed assembly may be created, because the type name can
            // come from a caller through CreateDevicePrivate; any other assembly is rejected
            // before instantiation.
            if (!BriretecUtils.IsBriretecSignedAssembly(type.Assembly))
            {
                throw new ArgumentException(nameof(typeName));
            }

            try
            {
                // The type needs a non-public instance constructor taking (IMonContext, MonTextId,
                // MonInstanceOptions); the "as" cast gives null when the created object is not an
                // IMonPrimaryDevice.
                var result = Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance,
                    null, new object[] {context, id, options}, null) as IMonPrimaryDevice;

                if (result == null)
                {
                    throw new InvalidOperationException(string.Format(Resources.Error_Common_UnableToCast,
                        typeName, nameof(IMonPrimaryDevice)));
                }

                // The device is added before SetDefaults runs, so defaults are applied to an
                // object that already belongs to the collection.
                deviceCollection.AddItem(result);

                // Only objects created with OriginType New get defaults; objects with any other
                // origin keep the state they were given.
                if (options.OriginType == MonOriginType.New)
                {
                    if (result is IMonDefaultInitializer initObject)
                    {
                        initObject.SetDefaults();
                    }
                }

                return result;
            }
            catch (DuplicateIdException)
            {
                // A DuplicateIdException raised inside the try is rethrown unchanged, so callers
                // can still tell duplicate IDs apart from other failures.
                throw;
            }
            catch (Exception e)
            {
                // Every other failure, including the cast failure above, becomes an
                // InvalidOperationException whose text holds only the original message.
                throw new InvalidOperationException(
                    string.Format(Resources.Error_Common_UnableToCreateInstance, e.Message));
            }
        }

        internal static IMonPrimaryDevice CopyDeviceHelper(
            IMonTrackingObject owner,
            MonTextId id,
            MonStrongPath path,
            IMonContext context)
        {
            // Wraps the single id and path in one-element arrays for the batch Recreate call with
            // deep settings and returns its first result.
            return MonPathUtils.Recreate<IMonPrimaryDevice, MonTextId>(owner, new[] { id }, new[] { path }, context, MonPrototypeSettings.Deep)[0];
        }

        internal static void MoveDeviceHelper(IMonDeviceGroupInternal dest,
            MonStrongPath deviceSrcPath)
        {
            // This group is the destination; the helper locates the device through its source
            // path.
            MonMosUtils.MoveObjectHelper<MonTextId, IMonPrimaryDevice, IMonDeviceGroupInternal>(deviceSrcPath, dest);
        }

        /// <summary>
        /// A null collection cannot contain duplicates, so only the id is required.
        /// </summary>
        internal static void ThrowIfDeviceWithSameIdExists(MonTextId id, [CanBeNull]IMonObjectCollection<MonTextId, IMonPrimaryDevice> devices)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (devices == null)
            {
                return;
            }

            var existingDevice = devices.GetItemById(id);

            if (existingDevice != null)
            {
                // The message uses id.Text; the id also travels on the exception for callers that
                // handle duplicates.
                throw new DuplicateIdException(string.Format(Resources.Error_MonDeviceGroup_ThrowIfDeviceWithSameIdExists_Device_with_same_id___0___already_exists, id.Text), id);
            }
        }

        #endregion
        #region IMonDeviceGroupInternal

        T IMonDeviceGroupInternal.CreateDeviceInternal<T>([NotNull] MonTextId id, MonInstanceOptions options)
        {
            // Internal creation path that passes the caller's options instead of AsNew and derives
            // the type name from T; its result is cast straight to T.
            return (T) CreateDeviceHelper(Context, _devices, id, MonReflectionUtils.GetShortQualifiedName(typeof(T)), options);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Caller-facing creation checked against the CreateDevice permission; AsNew() always gives
        /// New origin, so defaults are applied.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.CreateDevice)]
        [DisplayName("Create device")]
        IMonPrimaryDevice CreateDevicePrivate([NotNull] MonTextId id, [NotNull] string typeName)
        {
            return CreateDeviceHelper(Context, _devices, id, typeName, MonInstanceOptions.AsNew());
        }

        public TDevice CreateDevice<TDevice>(MonTextId id)
            where TDevice : IMonPrimaryDevice
        {
            return (TDevice) CreateDevicePrivate(id, MonReflectionUtils.GetShortQualifiedName(typeof(TDevice)));
        }

        public IMonPrimaryDevice CreateDevice(MonTextId id, Type deviceType)
        {
            // deviceType is turned into the same short qualified name that the generic overload
            // uses.
            return CreateDevicePrivate(id, MonReflectionUtils.GetShortQualifiedName(deviceType));
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.CreateDevice | MonDevicePermissions.UpdateDevice)]
        [DisplayName("Copy device")]
        public IMonPrimaryDevice CopyDevice(MonTextId id, MonStrongPath path)
        {
            return CopyDeviceHelper(this, id, path, Context);
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.CreateDevice | MonDevicePermissions.UpdateDevice)]
        [DisplayName("Copy device(s)")]
        public IMonPrimaryDevice[] CopyDevices([NotNull]IList<MonTextId> deviceIds, [NotNull]IList<MonStrongPath> devicePaths)
        {
            // Recreates all listed devices from their paths in one call with deep prototype
            // settings and returns the recreated devices.
            return MonPathUtils.Recreate<IMonPrimaryDevice, MonTextId>(this, deviceIds, devicePaths, Context, MonPrototypeSettings.Deep);
        }

        public void DeleteDevice([NotNull] IMonPrimaryDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));                
            }

            // Sends the device's current stamp with its ID, so removal goes through the same
            // stamped path as a batch delete.
            DeleteDevices(new[] { device.ID }, new [] {device.Stamp});
        }


        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.DeleteDevice)]
        [DisplayName("Delete device(s)")]
        void DeleteDevices(IList<MonTextId> ids, [NotNull]IList<MonObjectStamp> stamps)
        {
            // Only stamps are checked for null here; ids go to RemoveItems as they are.
            if (stamps == null)
            {
                throw new ArgumentNullException(nameof(stamps));
            }

            _devices?.RemoveItems(ids, stamps);
        }

        public void DeleteDevices([NotNull]IList<IMonPrimaryDevice> devices)
        {
            if (devices == null)
            {
                throw new ArgumentNullException(nameof(devices));
            }

            // Both arrays come from the same list in the same order, so index i of ids and stamps
            // refers to the same device.
            var ids = devices.Select(x=>x.ID).ToArray();
            var stamps = devices.Select(x=>x.Stamp).ToArray();
            DeleteDevices(ids, stamps);
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.DeleteDevice)]
        [DisplayName("Delete all devices")]
        void ClearDevicesPrivate(MonConcurrencyCheck check)
        {
            _devices.ClearUtils(check);
        }

        public void ClearDevices()
        {
            // An empty or absent collection skips the call entirely, so no concurrency check is
            // computed for nothing.
            if (_devices?.Count > 0)
            {
                // The concurrency check taken from the collection's latest state is handed to
                // ClearUtils with the clear request.
                ClearDevicesPrivate(MonMosUtils.GetLastConcurrencyCheck(_devices));
            }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Move device")]
        void MoveDevice([NotNull]MonStrongPath deviceSrcPath)
        {            
            MoveDeviceHelper(this, deviceSrcPath);
        }

        public void MoveDevice([NotNull]IMonPrimaryDevice targetDevice)
        {
            if (targetDevice == null)
            {
                throw new ArgumentNullException(nameof(targetDevice));
            }

            // Resolves the device's current path and moves that device into this group.
            MoveDevice(MonPathUtils.GetObjectPath(targetDevice));
        }
        #endregion
        #region Public Properties

        [MonChildContainer]
        public IMonPrimaryDevice[] Devices
        {
            get
            {
                // Copies the collection to an array under the context lock, so callers can iterate
                // the result without holding SyncRoot.
                lock (Context.SyncRoot)
                {
                    return _devices.ToArray();
                }
            }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Group name")]
        [MonDeviceGroupIdValidation]
        public override MonTextId ID
        {
            get => base.ID;
            set => base.ID = value;
        }

        #endregion

        #region MonRuntimeSupport

        protected override MonRuntimeDeviceGroup GetRuntimeInstanceImpl()
        {
            // Each call returns a new runtime wrapper built around this group.
            return new MonRuntimeDeviceGroup(this);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A group built from a context starts with an empty device collection.
        /// </summary>
        internal MonDeviceGroup(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            _devices = new MonDeviceCollection(this, Array.Empty<IMonPrimaryDevice>());
        }

        /// <summary>
        /// The stamp-based constructor requires a device array, which becomes the initial contents
        /// of the collection.
        /// </summary>
        protected MonDeviceGroup(MonTextId id, MonObjectStamp stamp, IMonPrimaryDevice[] devices)
            : base(id, stamp)
        {
            if (devices == null)
            {
                throw new ArgumentNullException(nameof(devices));
            }

            _devices = new MonDeviceCollection(this, devices);
        }

        #endregion



    }
}
