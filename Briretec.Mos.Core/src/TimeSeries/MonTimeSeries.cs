/*
 * Core of the persistent time series: its constructors, the child objects it reports, and how it
 * routes their change notifications. The first constructor makes a fresh instance in a context.
 * The second rebuilds one from stored parts, and creates the one-item containers for the store
 * address and the value converter only when those parts are given. The class also supplies its
 * runtime object, its prototype and its history-read support, and forwards path changes to the
 * base handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.TimeSeries.Validation;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.TimeSeries
{
    /// <summary>
    /// Persistent time series.
    /// </summary>
    [DisplayName("Series")]
    [MonObjectMetadata(typeof(MonObjectMetadata),
        "TimeSeriesProperties",
        "TimeSeriesPropertiesOrder")]
    public partial class MonTimeSeries : MonHistoryObject<IMonTimeSeriesGroup, MonRuntimeTimeSeries, MonTimeSeriesPrototype>,
        IMonTimeSeries,
        IMonCommonTimeSeries,
        IMonValueConverterOwner,
        IMonPathObserver,
        IMonHierarchicalNodeInternal<MonSingleId, IMonStoreAddress>,
        IMonHierarchicalNode<IMonStoreAddress>,
        IMonHierarchicalNodeInternal<MonSingleId, IMonValueConverter>,
        IMonHierarchicalNode<IMonValueConverter>,
        IMonValueConverterOwnerInternal
    {
        protected internal MonTimeSeries(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// The provider is written straight to the field before the address is set.
        /// SetStoreAddressCore can then check the address type against it without running the
        /// StoreProvider setter's address-replacement logic.
        /// </summary>
        protected MonTimeSeries(MonTextId id, MonObjectStamp stamp, MonLocalClientAccessInfo[] localPermissions,
            IMonStoreProvider storeProvider, IMonStoreAddress storeAddress, IMonValueConverter valueConverter)
            : base(id, localPermissions, stamp)
        {
            _storeProvider = storeProvider;

            // With a null address no container is made, so StoreAddress reads as null until an
            // address is set later.
            if (storeAddress != null)
            {
                _storeAddressContainer = new MonFieldContainerCollection<MonSingleId, IMonStoreAddress, MonTimeSeries>(this,
                    null, new[] { nameof(StoreAddress) });
                SetStoreAddressCore(storeAddress);
            }

            // SetValueConverterCore throws if the converter cannot convert to Double, so a stored
            // converter of the wrong kind stops construction here.
            if (valueConverter != null)
            {
                _converterContainer = new MonValueConverterContainer(
                    this,
                    null,
                    new[] { nameof(ValueConverter) });
                SetValueConverterCore(valueConverter);
            }
        }

        protected override MonRuntimeTimeSeries GetRuntimeInstanceImpl()
        {
            return new MonRuntimeTimeSeries(this);
        }

        protected override MonDataType DefaultDataType => null;

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [Category("Advanced")]
        [DisplayName("Data Type")]
        public override MonDataType DataType
        {
            get => base.DataType;
            set => base.DataType = value;
        }


        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [Category("Advanced")]
        [DisplayName("Strict")]
        public override bool IsStrict
        {
            get => base.IsStrict;
            set => base.IsStrict = value;
        }

		public override bool IsRequired => false;

        /// <summary>
        /// The store address and converter follow the base's children and are added only when
        /// present. Each is cast to IMonTrackingObject, so an implementation that lacks that
        /// interface throws InvalidCastException here.
        /// </summary>
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);

            if (StoreAddress != null)
            {
                items.Add((IMonTrackingObject)StoreAddress);
            }

            if (ValueConverter != null)
            {
                items.Add((IMonTrackingObject)ValueConverter);
            }
        }

        /// <summary>
        /// Changes from the address container raise StoreAddressChanged and changes from the
        /// converter container raise ConverterChanged. Any other sender goes to the base handler.
        /// The args are cast to the narrower generic type, so a container must send args of that
        /// type.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            if (sender == _storeAddressContainer)
            {
                RaiseStoreAddressChanged((IMonCollectionChangedArgs<IMonStoreAddress>)e);
            }
            else if (sender == _converterContainer)
            {
                RaiseConverterChanged((IMonCollectionChangedArgs<IMonValueConverter>)e);
            }
            else
            {
                base.ChildItemsChangedCoreHandler(sender, e);
            }
        }

        /// <summary>
        /// Asking for the permissions of HistoryAccessRights yields UpdateTimeSeries as well as
        /// whatever the base adds.
        /// </summary>
        protected override void GetDynamicPermissionsCore(List<Enum> dynamicPermissions, MemberInfo memberInfo)
        {
            base.GetDynamicPermissionsCore(dynamicPermissions, memberInfo);
            if (memberInfo.Name == nameof(HistoryAccessRights))
            {
                dynamicPermissions.Add(MonTimeSeriesPermissions.UpdateTimeSeries);
            }
        }

        public override MonTimeSeriesPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonTimeSeriesPrototype(this, settings);
        }

		[MonIgnoreMetadata]
        public override bool SupportedHistoryRead => StoreProvider == null || StoreProvider.SupportedHistoryRead;

        /// <summary>
        /// The runtime of a series finds its store address among the child prototypes, so its
        /// snapshot takes the children too.
        /// </summary>
        public override MonPrototypeMode RuntimePrototyping => MonPrototypeMode.Deep;

        /// <summary>
        /// Explicit implementation so path changes reach the shared base handler.
        /// </summary>
        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            PathChangedHandler(updateSignal);
        }
    }
}
