/*
 * Models a tag that ties a device to an optional data address child and an optional value
 * converter child, and adds an update rate, access rights, a comment and a change trigger. The
 * address and the converter each sit in their own container, created on first set, and change
 * notifications from those containers are routed to two separate per-interface events. Setting an
 * address checks it against the device, strips Write for read-only addresses, refreshes the
 * address prohibition, drops an incompatible converter and refreshes history access rights.
 * Assigning a device re-runs the same checks and may reset the address.
 */
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Tags.Validation;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Briretec.Mos.Core.Tags
{
    [DisplayName("Tag")]
    [MonObjectMetadata(typeof(MonObjectMetadata), "TagProperties", "TagPropertiesOrder")]
    public sealed class MonTag : MonHistoryObject<IMonTagGroup, MonRuntimeTag, MonTagPrototype>,
        IMonHierarchicalNodeInternal<MonSingleId, IMonDataAddressBase>,
        IMonHierarchicalNodeInternal<MonSingleId, IMonValueConverter>,
        IMonValueConverterOwnerInternal,
        IMonTag,
        IMonPathObserver
    {
        #region members & initialization
        /// <summary>
        /// Starts as Read | Write; SetDataAddressCore and the Device setter clear the Write bit
        /// whenever the current address is read-only, and nothing in this class adds it back.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(AccessRights) })]
        MonTagAccessRights _accessRights = DEFAULT_ACCESS_RIGHTS;
        public const uint DEFAULT_UPDATE_RATE = 500; //msec
        public const MonChangeTrigger DEFAULT_CHANGE_TRIGGER = MonChangeTrigger.StatusValue;
        public const MonTagAccessRights DEFAULT_ACCESS_RIGHTS = MonTagAccessRights.Read | MonTagAccessRights.Write;
        public const string UPDATE_RATE_DISPLAY_NAME = "Update Rate";
        /// <summary>
        /// Upper bound handed to the less-than validation on UpdateRate; in the millisecond unit of
        /// DEFAULT_UPDATE_RATE, 10800000 equals three hours.
        /// </summary>
        public const int MAX_UPDATE_RATE = 10800000;

        #region Serializable data members
        [MonAspectSettings(RelatedProperties = new[] { nameof(Device) })]
        private IMonDeviceBase _device;
        [MonAspectSettings(RelatedProperties = new[] { nameof(UpdateRate) })]
        private uint _updateRate = DEFAULT_UPDATE_RATE;
        [MonAspectSettings(RelatedProperties = new[] { nameof(Comment) })]
        private string _comment;
        [MonAspectSettings(RelatedProperties = new[] { nameof(ChangeTrigger) })]
        private MonChangeTrigger _changeTrigger;

        #endregion

        /// <summary>
        /// Every field keeps its initializer here, and both child containers stay null until an
        /// address or converter is first set.
        /// </summary>
        internal MonTag(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Address and converter go straight into fresh containers, so none of the checks in
        /// SetDataAddressCore or SetValueConverterCore run: no device-support test, no Write
        /// stripping, no converter compatibility test.
        /// </summary>
        protected MonTag(MonTextId id, MonObjectStamp stamp, IMonDeviceBase device, IMonDataAddressBase dataAddress,
            IMonValueConverter valueConverter, MonLocalClientAccessInfo[] localPermissions, uint updateRate)
            : base(id, localPermissions, stamp)
        {
            _updateRate = updateRate;
            _device = device;
            if (dataAddress != null)
            {
                _dataAddressContainer = new MonDataAddressContainer(this, null, new[] { nameof(DataAddress) });
                _dataAddressContainer.Set(dataAddress);
            }
            if (valueConverter != null)
            {
                _converterContainer = new MonValueConverterContainer(this, null, new[] { nameof(ValueConverter) });
                _converterContainer.Set(valueConverter);
            }
        }
        #endregion

        #region Children
        public const string VALUE_CONVERTER_ALIAS = "VC";
        public const string DATA_ADDRESS_ALIAS = "DA";
        public const string DEVICE_ALIAS = "Dev";

        /// <summary>
        /// Both containers are created lazily and may be null; ValueConverter, DataAddress, the
        /// reset methods and the explicit Collection properties all allow for that.
        /// </summary>
        MonValueConverterContainer _converterContainer;
        MonDataAddressContainer _dataAddressContainer;

        /// <summary>
        /// Address and converter are appended after the base items, and whichever is null is
        /// skipped, so the list can have zero, one or two extra entries.
        /// </summary>
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);
            if (DataAddress != null)
                items.Add(DataAddress);
            if (ValueConverter != null)
                items.Add(ValueConverter);
        }

        /// <summary>
        /// Routing is by sender identity: the address container raises DataAddressChanged, the
        /// converter container raises ConverterChanged, and any other sender falls back to the base
        /// handler. The casts rely on each container passing arguments typed for its own item.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            if (sender == _dataAddressContainer)
                RaiseDataAddressChanged((IMonCollectionChangedArgs<IMonDataAddressBase>)e);
            else if (sender == _converterContainer)
                RaiseConverterChanged((IMonCollectionChangedArgs<IMonValueConverter>)e);
            else
                base.ChildItemsChangedCoreHandler(sender, e);
        }

        /// <summary>
        /// Requests for the HistoryAccessRights member get UpdateTag appended after whatever the
        /// base class lists.
        /// </summary>
        protected override void GetDynamicPermissionsCore(List<Enum> dynamicPermissions, System.Reflection.MemberInfo memberInfo)
        {
            base.GetDynamicPermissionsCore(dynamicPermissions, memberInfo);

            if (memberInfo.Name == "HistoryAccessRights")
                dynamicPermissions.Add(MonTagPermissions.UpdateTag);
        }

        public override MonTagPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonTagPrototype(this, settings);
        }

        [MonIgnoreMetadata]
        public override bool SupportedHistoryRead
        {
            // With no address the tag reports history reads as supported; with one, the answer
            // comes from the address.
            get { return DataAddress == null || DataAddress.SupportedHistoryRead; }
        }

        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            PathChangedHandler(updateSignal);
        }
        #endregion

        #region Base Properties

        protected override MonDataType DefaultDataType
        {
            get { return null; }
        }

        [System.ComponentModel.Category("Advanced")]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Data Type")]
        [MonCallerAccess]
        public override MonDataType DataType
        {
            get { return base.DataType; }
            set { base.DataType = value; }
        }

        [System.ComponentModel.Category("Advanced")]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Strict")]
        [MonCallerAccess]
        public override bool IsStrict
        {
            get { return base.IsStrict; }
            set { base.IsStrict = value; }
        }

        /// <summary>
        /// The runtime of a tag finds its data address among the child prototypes, so its snapshot
        /// takes the children too.
        /// </summary>
        public override MonPrototypeMode RuntimePrototyping => MonPrototypeMode.Deep;

        public override bool IsRequired
        {
            get { return false; }
        }
        #endregion

        #region ValueConverter

        /// <summary>
        /// A null id throws, a null collection means there is nothing to compare against, and an id
        /// already used by a group raises DuplicateIdException with the id's text in the message.
        /// </summary>
        internal static void ThrowIfGroupWithSameIdExists(MonTextId id, IMonObjectCollection<MonTextId, IMonTagGroup> groups)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            if (groups == null)
                return;
            if (groups.ContainsId(id))
                throw new Briretec.Common.Infrastructure.Errors.DuplicateIdException(
                    String.Format(Resources.Error_MonTag_ThorwIfIdExists_Group_with_same_id___0___already_exists, id.Text), id);
        }

        /// <summary>
        /// Private so that subscribers reach it only through the explicit
        /// IMonHierarchicalNode&lt;IMonValueConverter&gt;.ChildItemsChanged below.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonValueConverter>> ConverterChanged;

        void RaiseConverterChanged(IMonCollectionChangedArgs<IMonValueConverter> e)
        {
            if (ConverterChanged != null)
                ConverterChanged(this, e);
        }

        event EventHandler<IMonCollectionChangedArgs<IMonValueConverter>> IMonHierarchicalNode<IMonValueConverter>.ChildItemsChanged
        {
            add { ConverterChanged += value; }
            remove { ConverterChanged -= value; }
        }

        IMonObjectCollection<MonSingleId, IMonValueConverter> IMonHierarchicalNodeInternal<MonSingleId, IMonValueConverter>.Collection
        {
            get { return _converterContainer; }
        }

        [MonChildContainer]
        [JsonProperty(MonTag.VALUE_CONVERTER_ALIAS)]
        [System.ComponentModel.DisplayName("Converter")]
        [System.ComponentModel.Category("General")]
        public IMonValueConverter ValueConverter
        {
            get { return _converterContainer != null ? _converterContainer.Get() : null; }
        }

        [MonIgnoreMetadata]
        public MonDataType ConvertedDataType
        {
            // This is the address's data type, the same type SetValueConverterCore tests the
            // converter against; it is null whenever there is no address.
            get { return DataAddress != null ? DataAddress.DataType : null; }
        }

        /// <summary>
        /// With no address any converter is accepted; a later SetDataAddressCore may then reset it
        /// if it cannot convert the new address type. With an address, an incompatible converter
        /// throws before the container is touched, leaving the old converter in place.
        /// </summary>
        private void SetValueConverterCore(IMonValueConverter converter)
        {
            if (converter == null)
                throw new ArgumentNullException("converter");
            if (DataAddress != null && !converter.CanConvertDataType(DataAddress.DataType))
                throw new ArgumentException(Resources.Error_MonTag_SpecifiedDataTypeIsNotSupported);
            if (_converterContainer == null)
                _converterContainer = new MonValueConverterContainer(this, null, new[] { nameof(ValueConverter) });
            _converterContainer.Set(converter);
        }

        /// <summary>
        /// Builds the converter from the short qualified name of T using the caller's options, then
        /// stores it through the same validation as the public path.
        /// </summary>
        T IMonValueConverterOwnerInternal.SetValueConverterInternal<T>(MonInstanceOptions options)
        {
            var converter = MonMosUtils.CreateInstanceHelper<IMonValueConverter>(
                MonReflectionUtils.GetShortQualifiedName(typeof(T)), new object[] { Context, options }, out var type);
            SetValueConverterCore(converter);
            return (T)converter;
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Set value converter")]
        private IMonValueConverter SetValueConverterPrivate(string typeName)
        {
            // New converters created by type name always receive AsNew options; the resolved type
            // returned by the helper is not used.
            var converter = MonMosUtils.CreateInstanceHelper<IMonValueConverter>(typeName, new object[] { Context, MonInstanceOptions.AsNew() }, out var type);
            SetValueConverterCore(converter);
            return converter;
        }

        public T SetValueConverter<T>() where T : IMonValueConverter
        {
            return (T)SetValueConverterPrivate(MonReflectionUtils.GetShortQualifiedName(typeof(T)));
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Set value converter")]
        private IMonValueConverter SetValueConverterPrivate(IMonValueConverterPrototype prototype)
        {
            if (prototype == null)
                throw new ArgumentNullException("prototype");

            // This path does not call SetValueConverterCore: the prototype recreates itself under
            // this tag with MonSingleId.Id and AsPrototyped options, and whatever Recreate returns
            // is passed back cast to IMonValueConverter.
            return (IMonValueConverter)((IMonObjectPrototypeInternal)prototype).Recreate(this,
                MonSingleId.Id, MonInstanceOptions.AsPrototyped());
        }

        public IMonValueConverter SetValueConverter(IMonValueConverterPrototype prototype)
        {
            return SetValueConverterPrivate(prototype);
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Reset value converter")]
        public void ResetValueConverter()
        {
            // Without a container there is no converter, so the call does nothing.
            _converterContainer?.Reset();
        }
        #endregion

        #region DataAddress

        /// <summary>
        /// Private for the same reason as ConverterChanged; exposed only via the explicit
        /// IMonHierarchicalNode&lt;IMonDataAddressBase&gt;.ChildItemsChanged.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonDataAddressBase>> DataAddressChanged;

        void RaiseDataAddressChanged(IMonCollectionChangedArgs<IMonDataAddressBase> e)
        {
            if (DataAddressChanged != null)
                DataAddressChanged(this, e);
        }

        event EventHandler<IMonCollectionChangedArgs<IMonDataAddressBase>> IMonHierarchicalNode<IMonDataAddressBase>.ChildItemsChanged
        {
            add { DataAddressChanged += value; }
            remove { DataAddressChanged -= value; }
        }

        IMonObjectCollection<MonSingleId, IMonDataAddressBase> IMonHierarchicalNodeInternal<MonSingleId, IMonDataAddressBase>.Collection
        {
            get { return _dataAddressContainer; }
        }

        [MonChildContainer]
        [JsonProperty(MonTag.DATA_ADDRESS_ALIAS)]
        [System.ComponentModel.DisplayName("Address")]
        [System.ComponentModel.Category("General")]
        public IMonDataAddressBase DataAddress
        {
            get { return _dataAddressContainer != null ? _dataAddressContainer.Get() : null; }
        }

        /// <summary>
        /// Order matters: the device test runs before storing, so a rejected address leaves the tag
        /// unchanged; the later steps read DataAddress and therefore must follow the Set.
        /// protoDataType is non-null only when copying from a prototype.
        /// </summary>
        internal void SetDataAddressCore(IMonDataAddressBase dataAddress, MonDataType protoDataType)
        {
            if (dataAddress == null)
                throw new ArgumentNullException("dataAddress");
            // A tag without a device accepts any address type.
            if (Device != null && !Device.IsSupportedAddress(dataAddress))
                throw new ArgumentException(Resources.Error_MonTag_AttemptToSetUnsupportedAddress);

            if (_dataAddressContainer == null)
                _dataAddressContainer = new MonDataAddressContainer(this, null, new[] { nameof(DataAddress) });
            _dataAddressContainer.Set(dataAddress);

            // Example: a read-only address on a tag with Read | Write leaves Read only; a tag that
            // already lacks Write is left as it is.
            if (DataAddress.IsReadOnly && AccessRights.HasFlag(MonTagAccessRights.Write))
                AccessRights &= ~MonTagAccessRights.Write;

            // Safe to call only now, because RefreshAddressProhibition dereferences DataAddress
            // without a null check.
            RefreshAddressProhibition();

            if (ValueConverter != null)
            {
                // If ProtoDataType is set than the tag is copied from the prototype to the target container.
                // During the process the value converter is copied first, which triggers the DataType event.
                // Event subscriber will get the wrong data type if he uses the DataAddress.
                // This is done because the MonTag.DataAddress is set in the last turn, 
                // and thows exceprion if the value converter data type does not match the DataAddress one.

                var dataType = protoDataType != null ? protoDataType : DataAddress.DataType;
                // Unlike SetValueConverterCore, which throws on a mismatch, this path quietly
                // resets the converter, leaving the tag with the new address and no converter.
                if (!ValueConverter.CanConvertDataType(dataType))
                    ResetValueConverter();
            }

            // Runs last so it sees the final address, access rights and converter.
            RefreshHistoryAccessRights();
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Set data address")]
        private IMonDataAddressBase SetDataAddressPrivate(string typeName)
        {
            // Passing null for protoDataType makes the converter check use the new address's own
            // data type; the value returned is read back from the container rather than the local
            // variable.
            var address = MonMosUtils.CreateInstanceHelper<IMonDataAddressBase>(typeName, new object[] { Context, MonInstanceOptions.AsNew() }, out var type);
            SetDataAddressCore(address, null);
            return DataAddress;
        }

        public T SetDataAddress<T>() where T : IMonDataAddressBase
        {
            return (T)SetDataAddressPrivate(MonReflectionUtils.GetShortQualifiedName(typeof(T)));
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Set data address")]
        private IMonDataAddressBase SetDataAddressPrivate(IMonDataAddressPrototype prototype)
        {
            if (prototype == null)
                throw new ArgumentNullException("prototype");

            // As with converters, the prototype recreates the address under this tag itself, so
            // the device and converter checks of SetDataAddressCore run only if Recreate reaches
            // it.
            return (IMonDataAddressBase)((IMonObjectPrototypeInternal)prototype).Recreate(this,
                MonSingleId.Id, MonInstanceOptions.AsPrototyped());
        }

        public IMonDataAddressBase SetDataAddress(IMonDataAddressPrototype prototype)
        {
            return SetDataAddressPrivate(prototype);
        }

        [DisplayName("Reset data address")]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        public void ResetDataAddress()
        {
            // No container means no address, so there is nothing to reset.
            _dataAddressContainer?.Reset();
        }

        #endregion

        #region IMonTag
        /// <summary>
        /// Each call creates a new runtime wrapper around this tag.
        /// </summary>
        protected override MonRuntimeTag GetRuntimeInstanceImpl()
        {
            return new MonRuntimeTag(this);
        }

        /// <summary>
        /// Requires a non-null DataAddress. Without a device the prohibition is cleared; with one,
        /// the device decides whether this address is prohibited.
        /// </summary>
        public void RefreshAddressProhibition()
        {
            if (Device == null)
            {
                DataAddress.SetProhibition(false);
                return;
            }
            var value = Device.IsProhibitedAddress(DataAddress);
            DataAddress.SetProhibition(value);
        }

        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [System.ComponentModel.DisplayName("Name")]
        [MonTagIdValidation]
        [JsonProperty(PropertyName = "ID", Order = 10)]
        [System.ComponentModel.Category("General")]
        public override MonTextId ID
        {
            get { return base.ID; }
            set { base.ID = value; }
        }

        [MonObjectReference]
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Device")]
        [JsonProperty(MonTag.DEVICE_ALIAS)]
        [System.ComponentModel.Category("General")]
        [MonMonCommonDeviceValidation]
        public IMonDeviceBase Device
        {
            get { return _device; }
            set
            {
                // The field is assigned before the checks so they run against the new device. With
                // no address nothing else happens; with a null device only the prohibition is
                // cleared, and access rights and history rights stay as they were.
                _device = value;
                if (DataAddress != null)
                {
                    RefreshAddressProhibition();
                    if (Device != null)
                    {
                        // Example: moving a tag to a device that does not support its address type
                        // resets the address and returns early, skipping the Write stripping and
                        // the history refresh.
                        if (!Device.IsSupportedAddress(DataAddress))
                        {
                            ResetDataAddress();
                            return;
                        }
                        if (DataAddress.IsReadOnly && AccessRights.HasFlag(MonTagAccessRights.Write))
                            AccessRights &= ~MonTagAccessRights.Write;
                        RefreshHistoryAccessRights();
                    }
                }
            }
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName(UPDATE_RATE_DISPLAY_NAME)]
        [MonMinUpdateRateValidation(FieldName = UPDATE_RATE_DISPLAY_NAME)]
        [MonIntLessThanValidation(FieldName = UPDATE_RATE_DISPLAY_NAME, Second = MAX_UPDATE_RATE)]
        [System.ComponentModel.Category("General")]
        public uint UpdateRate
        {
            get { return _updateRate; }
            // The setter itself performs no range check; the minimum and MAX_UPDATE_RATE limits
            // come only from the validation attributes.
            set { _updateRate = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Access")]
        [MonTagAccessRightsValidation(FieldName = "Access")]
        [System.ComponentModel.Category("General")]
        public MonTagAccessRights AccessRights
        {
            get { return _accessRights; }
            // Stored as given; the rights are validated only through the attribute, and Write may
            // later be stripped by address changes.
            set { _accessRights = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Comment")]
        [System.ComponentModel.Category("General")]
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [System.ComponentModel.DisplayName("Change Trigger")]
        [System.ComponentModel.Category("Advanced")]
        public MonChangeTrigger ChangeTrigger
        {
            get { return _changeTrigger; }
            set { _changeTrigger = value; }
        }
        #endregion
    }
}
