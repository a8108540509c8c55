/*
 * Defines an abstract device that owns an ordered collection of sub-devices and holds the
 * per-device communication settings (read/write counts per cycle, timing, write and polling modes,
 * enabled flag, action after loss of communication). Sub-devices are created by resolving a type
 * name, checking its assembly and checking it against SubDeviceTypes, constructing it through a
 * non-public constructor and adding it to the collection. Delete, clear, copy and move calls pass
 * ids, stamps or paths to collection and path helpers. Changes in the collection come back through
 * ChildItemsChangedCoreHandler and are raised as SubDevicesChanged. Derived classes supply the
 * default timeout and write mode, the supported sub-device types and the address parser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Devices.Validation;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Devices
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "DeviceBaseProperties", null)]
    public abstract partial class MonDeviceBase <TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, TAddress>: MonTextIdObject<TParent, TRTObject, TPrototype>,
        IMonDeviceBaseInternal
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeDeviceBase
        where TPrototype : IMonDevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonSubDevice
        where TAddress : IMonDataAddressBase
    {
        /// <summary>
        /// Holds every sub-device of this device. It is assigned in both constructors and is the
        /// only backing store read by SubDevices, FillChildItems and the hierarchical-node
        /// Collection.
        /// </summary>
        private readonly TSubDeviceCollection _subDevices;

        /// <summary>
        ///     The minimum number of read or write attempts per cycle.
        /// </summary>
        public const int MIN_RW_PER_ONE_LOOP = 1;

        /// <summary>
        ///     The maximum number of read or write attempts per cycle.
        /// </summary>
        public const int MAX_RW_PER_ONE_LOOP = 1000000;

        /// <summary>
        ///     The default number of read or write attempts per cycle.
        /// </summary>
        public const int DEFAULT_RW_PER_ONE_LOOP = 10;

        /// <summary>
        ///     The field name used when validating the Inter-request delay.
        /// </summary>
        public const string INTER_REQUEST_DELAY_FIELD_NAME = "Inter-request Delay (ms)";

        /// <summary>
        ///     The minimum value for the inter request delay.
        /// </summary>
        public const int MIN_INTER_REQUEST_DELAY_MS = 0;

        /// <summary>
        ///     The minimum value for the request timeout.
        /// </summary>
        public const int MIN_REQUEST_TIMEOUT_MS = 10;

        /// <summary>
        /// Each backing field below carries MonAspectSettings naming the public property it belongs
        /// to. The properties themselves only read and write these fields.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(WritesPerOneLoop)})]
        private int _writesPerOneLoop = DEFAULT_RW_PER_ONE_LOOP;

        [MonAspectSettings(RelatedProperties = new[] {nameof(ReadsPerOneLoop)})]
        private int _readsPerOneLoop = DEFAULT_RW_PER_ONE_LOOP;

        [MonAspectSettings(RelatedProperties = new[] {nameof(InterRequestDelay)})]
        private int _interRequestDelay;

        /// <summary>
        ///     The default generic device request timeout.
        /// </summary>
        public const int DEFAULT_GENERIC_DEVICE_REQUEST_TIMEOUT = 3000;

        /// <summary>
        /// Stays 0 until a constructor or caller assigns it. Only the context constructor sets it,
        /// from DefaultRequestTimeout.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(RequestTimeout)})]
        private int _requestTimeout;

        /// <summary>
        ///     The default action after communication lost.
        /// </summary>
        public const MonActionAfterCommLost DEFAULT_ACTION_AFTER_COMM_LOST = MonActionAfterCommLost.ResetTagsToDefaultValue;

        [MonAspectSettings(RelatedProperties = new[] {nameof(ActionAfterCommLost)})]
        private MonActionAfterCommLost _actionAfterCommLost = DEFAULT_ACTION_AFTER_COMM_LOST;

        /// <summary>
        /// Only the context constructor sets this field, from DefaultWriteMode. Otherwise it keeps
        /// the enum's default value until assigned.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(WriteMode)})]
        private MonWriteMode _write;

        /// <summary>
        ///     Default device status.
        /// </summary>
        public const bool DEFAULT_ENABLED = true;

        [MonAspectSettings(RelatedProperties = new[] {nameof(Enabled)})]
        private bool _enabled = DEFAULT_ENABLED;

        [MonAspectSettings(RelatedProperties = new[] {nameof(PollingMode)})]
        private MonPollingMode _pollingMode;

        /// <summary>
        ///     Display name for <see cref="WritesPerOneLoop" />.
        /// </summary>
        public const string WRITES_PER_ONE_LOOP_DISPLAY_NAME = "Writes per Cycle";

        /// <summary>
        ///     The display name for the request timeout property.
        /// </summary>
        public const string REQUEST_TIMEOUT_DISPLAY_NAME = "Request Timeout (ms)";

        /// <summary>
        ///     The display name for the action after communication lost property.
        /// </summary>
        public const string ACTION_AFTER_COMM_LOST_DISPLAY_NAME = "Action After Loss of Communication";

        /// <summary>
        /// Builds a new device inside a context and gives it an empty sub-device collection.
        /// </summary>
        protected MonDeviceBase([NotNull] IMonContext context, MonTextId id, MonInstanceOptions options) :
            base(context, id, options)
        {
            // The collection type is created by its short qualified name, with this device and an
            // empty item array as constructor arguments. The second output of the helper is
            // discarded.
            _subDevices = MonMosUtils.CreateInstanceHelper<TSubDeviceCollection>(MonReflectionUtils.GetShortQualifiedName(typeof(TSubDeviceCollection)), new object[] {this, Array.Empty<IMonSubDevice>()}, out _);

            // These are calls to abstract members from a base constructor, so the derived
            // overrides run before the derived constructor body. The overrides must not depend on
            // fields that body sets.
            RequestTimeout = DefaultRequestTimeout;
            WriteMode = DefaultWriteMode;
        }

        /// <summary>
        /// Builds a device from an id, a stamp and existing sub-devices, with no context.
        /// RequestTimeout and WriteMode are not set here, so they keep their field initializers.
        /// </summary>
        protected MonDeviceBase(MonTextId id, MonObjectStamp stamp, [NotNull] TSubDevice[] subDevices) :
            base(id, stamp)
        {
            if (subDevices == null)
            {
                throw new ArgumentNullException(nameof(subDevices));
            }

            // Same creation path as the context constructor, but the given sub-devices become the
            // initial items.
            _subDevices = MonMosUtils.CreateInstanceHelper<TSubDeviceCollection>(MonReflectionUtils.GetShortQualifiedName(typeof(TSubDeviceCollection)), new object[] {this, subDevices}, out _);
        }

        protected abstract int DefaultRequestTimeout { get; }

        protected abstract IMonDataAddressPrototype ParseAddressCore([CanBeNull] string str, MonPrototypeSettings settings);

        [MonIgnoreMetadata]
        public abstract Type[] SubDeviceTypes { get; }

        protected abstract MonWriteMode DefaultWriteMode { get; }

        /// <summary>
        /// Adds the sub-devices to the child items the base class collects.
        /// </summary>
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);

            // _subDevices is assigned only after the base constructor returns, so a call made
            // during base construction can still see it as null.
            if (_subDevices != null)
            {
                items.AddRange(_subDevices);
            }
        }

        #region IMonDeviceBase Members

        IMonSubDevice IMonDeviceBase.CreateSubDevice(MonTextId id, Type subDeviceType)
        {
            // we cannot cast subDeviceType to SubDeviceType of TSubDeviceCollection, because 
            // try catch would not help for a type mismatch. We can check subDeviceType.IsAssignableFrom(TItemType)
            // manually and throw exception, however it is as easy as to pass subDeviceTypeName to CreateSubDevice
            // and let it behave as it does now. All exceptions are handled there and TCollection is checking anyway
            return CreateSubDevice(id, MonReflectionUtils.GetShortQualifiedName(subDeviceType));
        }

        void IMonDeviceBase.DeleteSubDevice(IMonSubDevice subDevice)
        {
            if (subDevice == null)
            {
                throw new ArgumentNullException(nameof(subDevice));
            }

            // Deletion goes by id and stamp, through the same routine as the public overloads. The
            // one-element arrays keep the two lists in step.
            DeleteSubDevices(new[] {subDevice.ID}, new[] {subDevice.Stamp});
        }

        #endregion

        /// <summary>
        ///     Create new instance of sub device attached to current Device. If no exception appeared, result value is guaranteed
        ///     to be not null.
        /// </summary>
        /// <typeparam name="T">Type of sub-device. Type parameter must be serializable.</typeparam>
        /// <param name="id">ID of new item.</param>
        /// <returns>New instance of sub device.</returns>
        public T CreateSubDevice<T>(MonTextId id) where T : TSubDevice
        {
            // The cast through object is needed because C# does not convert the returned interface
            // directly to an unconstrained generic type. The created instance is of exactly
            // typeof(T), so the cast succeeds once creation returns.
            return (T) (object) CreateSubDevice(id, MonReflectionUtils.GetShortQualifiedName(typeof(T)));
        }

        /// <summary>
        ///     Create new instance of sub device attached to current Device. If no exception appeared, result value is guaranteed
        ///     to be not null.
        /// </summary>
        /// <param name="id">
        ///     ID of new item. Should be valid ID in terms of <see cref="MonTextId.IsValid(string)" />. Otherwise,
        ///     ArgumentException is thrown.
        /// </param>
        /// <param name="type">Type of sub-device. Type parameter must be serializable.</param>
        /// <returns>New instance of sub device.</returns>
        public IMonSubDevice CreateSubDevice(MonTextId id, Type type)
        {
            return CreateSubDevice(id, MonReflectionUtils.GetShortQualifiedName(type));
        }

        /// <summary>
        ///     Creates a new sub device of type <typeparamref name="T" /> attached to current Device, using the given instance options.
        /// </summary>
        T IMonDeviceBaseInternal.CreateSubDevice<T>([NotNull] MonTextId id, [NotNull] MonInstanceOptions options)
        {
            // Unlike the public overloads, this goes straight to CreateSubDeviceInstance with the
            // caller's options instead of MonInstanceOptions.AsNew(). It skips the attributed
            // CreateSubDevice wrapper.
            return (T) (object) CreateSubDeviceInstance(id, MonReflectionUtils.GetShortQualifiedName(typeof(T)), options);
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.CreateDevice)]
        [DisplayName("Create sub device")]
        private IMonSubDevice CreateSubDevice([NotNull] MonTextId id, [NotNull] string typeName)
        {
            // Every public creation path ends here, and each one marks the new instance as new.
            return CreateSubDeviceInstance(id, typeName, MonInstanceOptions.AsNew());
        }

        /// <summary>
        /// Validates the type name in stages, then constructs, casts and adds the sub-device. It
        /// returns only after the item has been added to the collection.
        /// </summary>
        private IMonSubDevice CreateSubDeviceInstance([NotNull] MonTextId id, [NotNull] string typeName, MonInstanceOptions options)
        {
            // Casting both sides to MonIdBase makes this null test use MonIdBase's equality
            // instead of any operator declared on MonTextId.
            if ((MonIdBase) id == (MonIdBase) null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (typeName == null)
            {
                throw new ArgumentNullException(nameof(typeName));
            }

            // Type.GetType returns null for a name it cannot resolve. That case is reported as an
            // ArgumentException naming the type.
            var type = Type.GetType(typeName);
            if (type == null)
            {
                throw new ArgumentException(string.Format(Resources.Error_Commonl_UnableToFindType, typeName));
            }

            // Type.GetType can resolve any loadable type by name. This check limits instantiation
            // to assemblies accepted by IsBriretecSignedAssembly, and it runs before any
            // constructor is invoked.
            if (!BriretecUtils.IsBriretecSignedAssembly(type.Assembly))
            {
                throw new ArgumentException(nameof(typeName));
            }

            // The type must be listed exactly in SubDeviceTypes. A subclass of a listed type is
            // rejected, because IsSupportedSubDeviceType compares types for equality.
            if (!IsSupportedSubDeviceType(type))
            {
                throw new ArgumentException(string.Format(Resources.MonDeviceBase_DeviceDoesNotSupportSubDevice, GetType().Name, typeName));
            }

            try
            {
                // With only Instance and NonPublic binding flags, the constructor lookup needs a
                // non-public instance constructor that accepts (context, id, options). If none
                // exists, the failure is wrapped by the general catch below.
                var subDevFlags = BindingFlags.Instance | BindingFlags.NonPublic;
                var invokedObject = Activator.CreateInstance(type, subDevFlags, null, new object[] {Context, id, options}, null);
                TSubDevice device;
                if (invokedObject is TSubDevice subDevice)
                {
                    device = subDevice;
                }
                else
                {
                    // This throw happens inside the try, so the general catch wraps it again in a
                    // new InvalidOperationException.
                    throw new InvalidOperationException(string.Format(Resources.Error_Common_UnableToCast, typeof(TSubDevice)));
                }

                // If the collection rejects the id as a duplicate, the instance just constructed
                // is dropped and the DuplicateIdException reaches the caller.
                _subDevices.AddItem(device);
                return device;
            }
            catch (DuplicateIdException)
            {
                // Duplicate ids propagate unchanged so callers can tell them apart from other
                // creation failures.
                throw;
            }
            catch (Exception ex)
            {
                // Only the message of the original exception is carried into the new one.
                throw new InvalidOperationException(string.Format(Resources.Error_MonDevice_CreateSubDevice_UnableToCreateSubDevice, ex.Message));
            }
        }

        public void DeleteSubDevice([NotNull] TSubDevice subDevice)
        {
            if (subDevice == null)
            {
                throw new ArgumentNullException(nameof(subDevice));
            }

            DeleteSubDevices(new[] {subDevice.ID}, new[] {subDevice.Stamp});
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.DeleteDevice)]
        [DisplayName("Delete sub device(s)")]
        protected void DeleteSubDevices([NotNull] IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }

            if (stamps == null)
            {
                throw new ArgumentNullException(nameof(stamps));
            }

            _subDevices?.RemoveItems(ids, stamps);
        }

        public void DeleteSubDevices([NotNull] IList<TSubDevice> subDevices)
        {
            if (subDevices == null)
            {
                throw new ArgumentNullException(nameof(subDevices));
            }

            // Builds the parallel id and stamp arrays in the collection's order, for example two
            // sub-devices give ids [a, b] and stamps [sa, sb].
            var ids = subDevices.Select(x => x.ID).ToArray();
            var stamps = subDevices.Select(x => x.Stamp).ToArray();

            DeleteSubDevices(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.DeleteDevice)]
        [DisplayName("Delete all sub devices")]
        protected void ClearSubDevicesPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils(_subDevices, check);
        }

        public void ClearSubDevices()
        {
            // An empty or unassigned collection is left alone. Otherwise the latest concurrency
            // check is read from the collection itself and passed to the attributed clear method.
            if (_subDevices?.Count > 0)
            {
                ClearSubDevicesPrivate(MonMosUtils.GetLastConcurrencyCheck(_subDevices));
            }
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Copy sub device")]
        public IMonSubDevice CopySubDevice(MonTextId newId, MonStrongPath path)
        {
            // Recreates a copy of the object at the given path under this device with deep
            // prototype settings. Only the first element of the result array is returned, matching
            // the single id and path.
            return MonPathUtils.Recreate<IMonSubDevice, MonTextId>(this, new[] {newId}, new[] {path}, Context, MonPrototypeSettings.Deep)[0];
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Copy sub devices")]
        public IMonSubDevice[] CopySubDevices(IList<MonTextId> newIds, IList<MonStrongPath> paths)
        {
            // newIds and paths are passed as parallel lists to the same deep recreate as
            // CopySubDevice.
            return MonPathUtils.Recreate<IMonSubDevice, MonTextId>(this, newIds, paths, Context, MonPrototypeSettings.Deep);
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Move sub device")]
        private void MoveSubDevice([NotNull] MonStrongPath subDeviceSrcPath)
        {
            MonMosUtils.MoveObjectHelper<MonTextId, IMonSubDevice, IMonDeviceBaseInternal>(subDeviceSrcPath, this);
        }

        public void MoveSubDevice([NotNull] TSubDevice subDevice)
        {
            if (subDevice == null)
            {
                throw new ArgumentNullException(nameof(subDevice));
            }

            // The type check comes before the path lookup, so an unsupported sub-device fails with
            // InvalidOperationException before any move is attempted.
            if (!IsSupportedSubDeviceType(subDevice.GetType()))
            {
                throw new InvalidOperationException(Resources.Error_MonDeviceBase_AttemptToMoveIncompatibleTypeOfDevice);
            }

            MoveSubDevice(MonPathUtils.GetObjectPath(subDevice));
        }

        void IMonDeviceBase.MoveSubDevice(IMonSubDevice subDeviceBase)
        {
            if (subDeviceBase == null)
            {
                throw new ArgumentNullException(nameof(subDeviceBase));
            }

            if (!IsSupportedSubDeviceType(subDeviceBase.GetType()))
            {
                throw new InvalidOperationException(Resources.Error_MonDeviceBase_AttemptToMoveIncompatibleTypeOfDevice);
            }

            MoveSubDevice(MonPathUtils.GetObjectPath(subDeviceBase));
        }

        /// <summary>
        /// By default an address is supported only if it is an instance of TAddress. Derived
        /// devices may narrow or widen this rule.
        /// </summary>
        public virtual bool IsSupportedAddress(IMonDataAddressBase address)
        {
            return address is TAddress;
        }

        /// <summary>
        /// Public entry point that forwards to the derived parser. Input may be null, and handling
        /// it is left to ParseAddressCore.
        /// </summary>
        public IMonDataAddressPrototype ParseAddress([CanBeNull] string input, MonPrototypeSettings settings)
        {
            return ParseAddressCore(input, settings);
        }

        /// <summary>
        /// Returns false when SubDeviceTypes is null. Otherwise the result is true only for a type
        /// listed there exactly.
        /// </summary>
        public bool IsSupportedSubDeviceType(Type subDeviceType)
        {
            if (subDeviceType == null)
            {
                throw new ArgumentNullException(nameof(subDeviceType));
            }

            return SubDeviceTypes != null && SubDeviceTypes.Contains(subDeviceType);
        }

        #region IMonDeviceBase<T> Members

        [MonChildContainer]
        public TSubDevice[] SubDevices
        {
            // Returns a snapshot array taken under Context.SyncRoot, so later changes to the
            // collection do not alter an array already returned.
            get
            {
                lock (Context.SyncRoot)
                {
                    return _subDevices.Cast<TSubDevice>().ToArray();
                }
            }
        }

        IMonSubDevice[] IMonDeviceBase.SubDevices
        {
            // Builds a second array from the snapshot to expose it as the interface element type.
            get { return SubDevices.Cast<IMonSubDevice>().ToArray(); }
        }

        #endregion

        #region IMonObjectCollection<IMonSubDevice> Members

        public event EventHandler<IMonCollectionChangedArgs<IMonSubDevice>> SubDevicesChanged;

        /// <summary>
        /// ChildItemsChanged of the hierarchical node is an alias for SubDevicesChanged: adding or
        /// removing a handler on either changes the same event.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonSubDevice>> IMonHierarchicalNode<IMonSubDevice>.ChildItemsChanged
        {
            add => SubDevicesChanged += value;
            remove => SubDevicesChanged -= value;
        }

        IMonObjectCollection<MonTextId, IMonSubDevice> IMonHierarchicalNodeInternal<MonTextId, IMonSubDevice>.Collection => _subDevices;

        #endregion

        /// <summary>
        /// Forwards only changes whose sender is this device's own sub-device collection. The
        /// arguments are cast to the sub-device form, which throws if they are not of that type.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            if ((object) sender == _subDevices)
            {
                RaiseSubDevicesChanged((IMonCollectionChangedArgs<IMonSubDevice>) args);
            }
        }

        /// <summary>
        /// Raised with this device as sender. With no subscribers, nothing is called.
        /// </summary>
        internal virtual void RaiseSubDevicesChanged(IMonCollectionChangedArgs<IMonSubDevice> e)
        {
            SubDevicesChanged?.Invoke(this, e);
        }

        #region IMonDeviceCommonAttributes Members

        /// <summary>
        /// Overridden only to attach the device-specific permission, display, validation and
        /// category attributes. Get and set go straight to the base ID.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Name")]
        [MonDeviceIdValidation]
        [Category("General")]
        [MonSubCategory("Main")]
        public override MonTextId ID
        {
            get { return base.ID; }
            set { base.ID = value; }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess]
        [DisplayName("Writes per Cycle")]
        [MonIntGreaterThanValidation(FieldName = WRITES_PER_ONE_LOOP_DISPLAY_NAME, Second = MIN_RW_PER_ONE_LOOP)]
        [MonIntLessThanValidation(FieldName = WRITES_PER_ONE_LOOP_DISPLAY_NAME, Second = MAX_RW_PER_ONE_LOOP)]
        [Category("General")]
        [MonSubCategory("Read / Write")]
        public int WritesPerOneLoop
        {
            get { return _writesPerOneLoop; }
            set { _writesPerOneLoop = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Reads count per one loop action")]
        [MonIntGreaterThanValidation(Second = MIN_RW_PER_ONE_LOOP)]
        [MonIntLessThanValidation(Second = MAX_RW_PER_ONE_LOOP)]
        public int ReadsPerOneLoop
        {
            get { return _readsPerOneLoop; }
            set { _readsPerOneLoop = value; }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Inter-request Delay (ms)")]
        [MonIntGreaterThanValidation(Second = MIN_INTER_REQUEST_DELAY_MS, FieldName = INTER_REQUEST_DELAY_FIELD_NAME, Strict = false)]
        [Category("General")]
        [MonSubCategory("Timing")]
        public int InterRequestDelay
        {
            get { return _interRequestDelay; }
            set { _interRequestDelay = value; }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [MonIntGreaterThanValidation(Second = MIN_REQUEST_TIMEOUT_MS, FieldName = REQUEST_TIMEOUT_DISPLAY_NAME)]
        [DisplayName(REQUEST_TIMEOUT_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Timing")]
        public virtual int RequestTimeout
        {
            get { return _requestTimeout; }
            set { _requestTimeout = value; }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(ACTION_AFTER_COMM_LOST_DISPLAY_NAME)]
        [Category("Advanced")]
        public MonActionAfterCommLost ActionAfterCommLost
        {
            get { return _actionAfterCommLost; }
            set { _actionAfterCommLost = value; }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Write Mode")]
        [Category("General")]
        [MonSubCategory("Read / Write")]
        public MonWriteMode WriteMode
        {
            get { return _write; }
            set { _write = value; }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Enabled")]
        [Category("General")]
        [MonSubCategory("Main")]
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Path changes are handled only when this object is in a client context. In any other
        /// context the notification is ignored.
        /// </summary>
        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            if (IsClientContext)
            {
                PathChangedHandler(updateSignal);
            }
        }

        /// <summary>
        /// Walks every property reference reported for this device and asks each referencing tag to
        /// recompute its address prohibition. References owned by anything other than a tag are
        /// skipped.
        /// </summary>
        protected void UpdateTagProhibitions()
        {
            foreach (IMonPropertyReferenceInfo info in ((IMonTrackingObjectInternal) this).GetReferenceCollector())
            {
                if (info.PropertyOwner is IMonTag currentTag)
                {
                    currentTag.RefreshAddressProhibition();
                }
            }
        }

        #endregion

        #region IMonCommonDevice Members

        [MonIgnoreMetadata]
        public virtual bool CanBeLinked
        {
            // Default is true. Derived devices override it to prevent linking.
            get { return true; }
        }

        /// <summary>
        /// Default is no prohibited addresses. Derived devices override it to forbid specific
        /// addresses.
        /// </summary>
        public virtual bool IsProhibitedAddress(IMonDataAddressBase address)
        {
            return false;
        }

        /// <summary>
        /// Default accepts every polling mode and returns a null hint. Overrides can return false
        /// together with an explanatory hint.
        /// </summary>
        public virtual bool IsSupportedPollingMode(MonPollingMode mode, out string hint)
        {
            hint = null;
            return true;
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Polling Mode")]
        [MonPollingModeValidation("PollingMode")]
        [Category("General")]
        [MonSubCategory("Read / Write")]
        public MonPollingMode PollingMode
        {
            get { return _pollingMode; }
            // The setter stores the value directly. Checking the mode is left to the
            // MonPollingModeValidation attribute on this property.
            set
            {
                _pollingMode = value;
            }
        }
        #endregion
    }
}
