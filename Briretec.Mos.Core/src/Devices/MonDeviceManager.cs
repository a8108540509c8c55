/*
 * Acts as the single root node for devices and device groups in a context, holding one flat
 * collection of each. FillCore builds both collections from the object tree info, and
 * FillChildItems reports them as tracked children. Collection change notifications come back
 * through ChildItemsChangedCoreHandler, which raises a typed event and then a combined tree-object
 * event. Public create, copy, delete, clear and move methods turn their arguments into IDs,
 * stamps, type names or paths. They hand these to private attributed methods, shared
 * MonDeviceGroup helpers or Recreate. The Groups, Devices and creation members use the collections
 * without null checks, so FillCore must run before them.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Aspects;
using Briretec.Common.Infrastructure;
using Briretec.Common.Infrastructure.Errors;


namespace Briretec.Mos.Core.Devices
{
public sealed class MonDeviceManager : MonManagerBase<MonRuntimeManager<MonDeviceManager, MonManagerPrototype<MonDeviceManager>, MonRuntimeInfo>, MonManagerPrototype<MonDeviceManager>>, IMonDeviceGroupInternal,
    IMonHierarchicalNodeInternal<MonTextId, IMonDeviceGroup>, IMonHierarchicalNode<IMonDeviceTreeObject>
{
        /// <summary>
        /// Fixed identifier that the constructor passes to the base, so every instance of this
        /// manager carries the same ID.
        /// </summary>
        public static readonly MonTextId DeviceManagerId = new MonTextId("DeviceManager");

        /// <summary>
        /// The context holds one device manager, always under DeviceManagerId; its collections come
        /// from FillCore.
        /// </summary>
        internal MonDeviceManager([NotNull] IMonContext context, MonInstanceOptions options)
            : base(context, DeviceManagerId, options)
        {
        }

        /// <summary>
        /// Null until FillCore assigns it; the delete, clear and FillChildItems paths check for
        /// null, while Groups and CreateGroupInternal do not.
        /// </summary>
        private MonDeviceGroupCollection _groupCollection;
        private MonDeviceCollection _deviceCollection;

        /// <summary>
        /// Base children come first, then groups, then devices; the null checks leave a manager
        /// that has not been filled with only its base children.
        /// </summary>
        protected override void FillChildItems(List<IMonTrackingObject> items)
		{
			base.FillChildItems(items);
            if (_groupCollection != null)
                items.AddRange(_groupCollection);
            if (_deviceCollection != null)
                items.AddRange(_deviceCollection);
        }

        /// <summary>
        /// Slot number and both collections all come from the Devices section of the tree info; a
        /// second call replaces the fields with fresh collections built from the new info.
        /// </summary>
        protected override void FillCore(IMonObjectTreeInfo objectTree)
        {
            SlotNumber = objectTree.Devices.SlotNumber;

			_deviceCollection = new MonDeviceCollection(this, objectTree.Devices.Devices);
            _groupCollection = new MonDeviceGroupCollection(this, objectTree.Devices.Groups);
        }

        /// <summary>
        /// Routing compares the sender by reference against the two fields. A group change raises
        /// GroupsChanged and a device change raises DevicesChanged, and each then raises
        /// TreeObjectChanged, so combined subscribers see both kinds. The casts throw
        /// InvalidCastException if the argument object lacks the narrower interface, and any other
        /// sender throws ArgumentException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            if (sender == _groupCollection)
            {
                RaiseGroupChanged((IMonCollectionChangedArgs<IMonDeviceGroup>)e);
                RaiseTreeObjectChanged((IMonCollectionChangedArgs<IMonDeviceTreeObject>)e);
                return;
            }

            if (sender == _deviceCollection)
            {
                RaiseDevicesChanged((IMonCollectionChangedArgs<IMonPrimaryDevice>)e);
                RaiseTreeObjectChanged((IMonCollectionChangedArgs<IMonDeviceTreeObject>)e);
                return;
            }

            throw new ArgumentException(nameof(e));
        }

        

        /// <summary>
        /// Only the mode is taken from the settings; the prototype otherwise wraps this manager
        /// itself.
        /// </summary>
        public override MonManagerPrototype<MonDeviceManager> GetKnownPrototype(MonPrototypeSettings settings)
		{
			return new MonManagerPrototype<MonDeviceManager>(this, settings.Mode);
		}

		
        /// <summary>
        /// Path change notifications are rejected for this manager; any call throws.
        /// </summary>
        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            throw new NotSupportedException();
        }




        #region IMonHierarchicalNode<T>
        /// <summary>
        /// Private backing events are exposed through explicit interface events, so the three
        /// ChildItemsChanged events with different element types can coexist on one class.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonDeviceGroup>> GroupsChanged;
        event EventHandler<IMonCollectionChangedArgs<IMonDeviceGroup>> IMonHierarchicalNode<IMonDeviceGroup>.ChildItemsChanged
        {
            add { GroupsChanged += value; }
            remove { GroupsChanged -= value; }
        }

        /// <summary>
        /// Returns the field directly, so it yields null before FillCore has run.
        /// </summary>
        IMonObjectCollection<MonTextId, IMonDeviceGroup> IMonHierarchicalNodeInternal<MonTextId, IMonDeviceGroup>.Collection { get { return _groupCollection; } }

        private void RaiseGroupChanged(IMonCollectionChangedArgs<IMonDeviceGroup> e)
        {
            GroupsChanged?.Invoke(this, e);
        }

        private event EventHandler<IMonCollectionChangedArgs<IMonPrimaryDevice>> DevicesChanged;
        event EventHandler<IMonCollectionChangedArgs<IMonPrimaryDevice>> IMonHierarchicalNode<IMonPrimaryDevice>.ChildItemsChanged
        {
            add { DevicesChanged += value; }
            remove { DevicesChanged -= value; }
        }

        private void RaiseDevicesChanged(IMonCollectionChangedArgs<IMonPrimaryDevice> e)
        {
            DevicesChanged?.Invoke(this, e);
        }

        IMonObjectCollection<MonTextId, IMonPrimaryDevice> IMonHierarchicalNodeInternal<MonTextId, IMonPrimaryDevice>.Collection { get { return _deviceCollection; } }

        private event EventHandler<IMonCollectionChangedArgs<IMonDeviceTreeObject>> TreeObjectChanged;
        event EventHandler<IMonCollectionChangedArgs<IMonDeviceTreeObject>> IMonHierarchicalNode<IMonDeviceTreeObject>.ChildItemsChanged
        {
            add { TreeObjectChanged += value; }
            remove { TreeObjectChanged -= value; }
        }

        private void RaiseTreeObjectChanged(IMonCollectionChangedArgs<IMonDeviceTreeObject> e)
        {
            TreeObjectChanged?.Invoke(this, e);
        }
        #endregion


        #region " Device Groups "

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.CreateDevice)]
        [DisplayName("Create device group")]
        public MonDeviceGroup CreateGroup([NotNull] MonTextId id)
        {
             // The public entry always uses AsNew options; internal callers go through
             // CreateGroupInternal to supply other options.
             return CreateGroupInternal(id, MonInstanceOptions.AsNew());
        }

        internal MonDeviceGroup CreateGroupInternal([NotNull] MonTextId id, MonInstanceOptions options)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));
            // The group is built before AddItem is called, so if AddItem throws, the new group is
            // not returned to the caller.
            var group = new MonDeviceGroup(this.Context, id, options);
            _groupCollection.AddItem(group);
            return group;
        }

        public void DeleteGroup([NotNull] MonDeviceGroup group)
        {
            if (group == null) throw new ArgumentNullException(nameof(group));
            // A single delete reuses the list form, with one-element arrays pairing the group's ID
            // and Stamp.
            DeleteGroups(new[] { group.ID }, new[] { group.Stamp });
        }
        

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.CreateDevice | MonDevicePermissions.UpdateDevice)]
        [DisplayName("Copy device group")]
        public MonDeviceGroup CopyGroup([NotNull] MonTextId id, [NotNull] MonStrongPath groupPath)
        {
            // Single-copy case of CopyGroups: one new ID and one source path go to Recreate with
            // Deep settings, and the first element of the result is returned.
            return this.Recreate<MonDeviceGroup, MonTextId>(new[] { id }, new[] { groupPath },this.Context, MonPrototypeSettings.Deep)[0];
        }

        /// <summary>
        /// Copy existing device groups based on given groupPaths. The new device groups will have the newIds.
        /// </summary>
        /// <param name="newIds">new device group ids</param>
        /// <param name="groupPaths">src device group paths</param>
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.CreateDevice | MonDevicePermissions.UpdateDevice)]
        [DisplayName("Copy device groups")]
        public MonDeviceGroup[] CopyGroups([NotNull] MonTextId[] newIds, [NotNull] MonStrongPath[] groupPaths)
        {
            // Both arrays go unchanged to Recreate with Deep prototype settings, and the resulting
            // array is returned as is.
            return this.Recreate<MonDeviceGroup, MonTextId>(newIds, groupPaths, this.Context, MonPrototypeSettings.Deep);
        }
        
        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.DeleteDevice)]
        [DisplayName("Delete group(s)")]
        private void DeleteGroups(IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            // The null-conditional call makes this a no-op before FillCore.
            _groupCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteGroups([NotNull] MonDeviceGroup[] groups)
        {
            if (groups == null) throw new ArgumentNullException(nameof(groups));

            // IDs and stamps are projected from the same array in the same order, so index i of
            // each refers to the same group; a null element throws inside the lambda.
            var ids = groups.Select(x => x.ID).ToArray();
            var stamps = groups.Select(x => x.Stamp).ToArray();
            DeleteGroups(ids, stamps);
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.DeleteDevice)]
        [DisplayName("Delete all groups")]
        private void ClearGroupsPrivate(MonConcurrencyCheck check)
        {
            // Clearing is handed to MonCollectionUtils together with the concurrency check the
            // caller obtained.
            MonCollectionUtils.ClearUtils(_groupCollection, check);
        }

        public void ClearGroups()
        {
            // The lifted comparison is false for a null collection, so the clear is skipped both
            // before FillCore and when the collection is empty. Otherwise the check is read from
            // the collection immediately before clearing.
            if (_groupCollection?.Count > 0)
                this.ClearGroupsPrivate(this._groupCollection.GetLastConcurrencyCheck());
        }

        /// <summary>
        /// Gets a collection of device groups that are assigned to this manager.
        /// </summary>
        [MonChildContainer]
        public MonDeviceGroup[] Groups
        {
            get
            {
                // Copies the items into a new array while holding the context lock, so later
                // changes do not affect the returned array. Cast throws InvalidCastException if
                // any item is not a MonDeviceGroup.
                lock (Context.SyncRoot)
                    return _groupCollection.Cast<MonDeviceGroup>().ToArray();
            }
        }

        #endregion

        #region " Devices "

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.CreateDevice)]
        [DisplayName("Create device")]
        private IMonPrimaryDevice CreateDevice([NotNull] MonTextId id, [NotNull] string typeName)
        {
            // Devices are created by type name through the MonDeviceGroup helper, but into this
            // manager's own device collection, so they sit directly under the manager.
            return MonDeviceGroup.CreateDeviceHelper(this.Context, this._deviceCollection, id, typeName, MonInstanceOptions.AsNew());
        }
        
        T IMonDeviceGroupInternal.CreateDeviceInternal<T>([NotNull] MonTextId id, MonInstanceOptions options)
        {
            // Same path as the public creation, but the caller chooses the options and the type
            // name is derived from T; the result is cast back to T.
            return (T)MonDeviceGroup.CreateDeviceHelper(this.Context, this._deviceCollection, id, MonReflectionUtils.GetShortQualifiedName(typeof(T)), options);
        }

        public TDevice CreateDevice<TDevice>(MonTextId id) where TDevice : IMonPrimaryDevice
        {
            // The type name comes from TDevice, and the created object is cast to TDevice; the
            // cast throws InvalidCastException if the object is not a TDevice.
            return (TDevice)CreateDevice(id, MonReflectionUtils.GetShortQualifiedName(typeof(TDevice)));
        }

        public IMonPrimaryDevice CreateDevice(MonTextId id, Type deviceType)
        {
            return CreateDevice(id, MonReflectionUtils.GetShortQualifiedName(deviceType));
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.CreateDevice | MonDevicePermissions.UpdateDevice)]
        [DisplayName("Copy device")]
        public IMonPrimaryDevice CopyDevice(MonTextId id, MonStrongPath devicePath)
        {
            // Delegates to the MonDeviceGroup copy helper, passing this manager as its first
            // argument.
            return MonDeviceGroup.CopyDeviceHelper(this, id, devicePath, Context);
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.CreateDevice | MonDevicePermissions.UpdateDevice)]
        [DisplayName("Copy device(s)")]
        public IMonPrimaryDevice[] CopyDevices([NotNull] IList<MonTextId> deviceIds, [NotNull] IList<MonStrongPath> devicePaths)
        {
            // Multi-device form, passing both lists unchanged to Recreate with Deep prototype
            // settings.
            return this.Recreate<IMonPrimaryDevice, MonTextId>(deviceIds, devicePaths, this.Context, MonPrototypeSettings.Deep);
        }



        public void DeleteDevice([NotNull] IMonPrimaryDevice device)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            // A single delete reuses the list form, pairing the device's ID and Stamp in
            // one-element arrays.
            DeleteDevices(new[] { device.ID }, new[] { device.Stamp });
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.DeleteDevice)]
        [DisplayName("Delete device(s)")]
        private void DeleteDevices(IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            // The null-conditional call makes this a no-op before FillCore.
            _deviceCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteDevices([NotNull] IList<IMonPrimaryDevice> devices)
        {
            if (devices == null) throw new ArgumentNullException(nameof(devices));

            // IDs and stamps are built in the same order so they stay index-aligned; a null
            // element throws inside the lambda.
            var ids = devices.Select(x => x.ID).ToArray();
            var stamps = devices.Select(x => x.Stamp).ToArray();
            DeleteDevices(ids, stamps);
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.DeleteDevice)]
        [DisplayName("Delete all devices")]
        private void ClearDevicesPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils(_deviceCollection, check);
        }

        public void ClearDevices()
        {
            // The clear is skipped when the collection is null or empty; otherwise the current
            // concurrency check from the collection is passed along.
            if (_deviceCollection?.Count > 0)
                this.ClearDevicesPrivate(this._deviceCollection.GetLastConcurrencyCheck());
        }

        /// <summary>
        /// Move device from device group to another.
        /// </summary>
        /// <param name="deviceSrcPath">Source device</param>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Move device")]
        private void MoveDevice([NotNull] MonStrongPath deviceSrcPath)
        {
            // The device is identified only by its path, and the move is delegated to
            // MonDeviceGroup with this manager as the first argument.
            MonDeviceGroup.MoveDeviceHelper(this, deviceSrcPath);
        }

        /// <summary>
        /// Move device from device group to another.
        /// </summary>
        /// <param name="targetDevice">Target device</param>
        public void MoveDevice([NotNull] IMonPrimaryDevice targetDevice)
        {
            if (targetDevice == null) throw new ArgumentNullException(nameof(targetDevice));
            // Converts the device reference into its object path, so the private overload and its
            // helper locate the device by path, not by reference.
            this.MoveDevice(targetDevice.GetObjectPath());
        }

        /// <summary>
        /// Gets a collection of devices that are assigned to this manager.
        /// </summary>
        [MonChildContainer]
        public IMonPrimaryDevice[] Devices
        {
            get
            {
                // Snapshot taken under the context lock; it throws if called before FillCore,
                // because the field is not null-checked.
                lock (Context.SyncRoot)
                    return _deviceCollection.ToArray();
            }
        }

        #endregion

       
        protected override MonRuntimeManager<MonDeviceManager, MonManagerPrototype<MonDeviceManager>, MonRuntimeInfo> GetRuntimeInstanceImpl()
        {
            // The runtime counterpart is a MonRuntimeDeviceManager built around this manager.
            return new MonRuntimeDeviceManager(this);
        }


        internal static void ThrowIfGroupWithSameIdExists(MonTextId id, IMonObjectCollection<MonTextId, IMonDeviceGroup> groups)
        {
            // A null ID throws, but a null collection means there is nothing to clash with, so the
            // method returns without error.
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            if (groups == null)
                return;

            // The lookup is by ID; any hit throws DuplicateIdException carrying the ID, with its
            // text formatted into the resource message.
            if (groups.GetItemById(id) != null)
                throw new DuplicateIdException(string.Format(Resources.Error_MonTag_ThorwIfIdExists_Group_with_same_id___0___already_exists, id.Text), id);

        }
    }
}
