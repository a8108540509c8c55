/*
 * Defines a REST connector device that owns a collection of shared HTTP headers alongside its
 * sub-devices. One constructor starts from a context with an empty header collection, the other
 * rebuilds the channel from an id, stamp, sub-devices and existing headers. Adding and removing
 * headers goes through that collection; its change events are passed to a private event exposed
 * through the hierarchical-node interface, and other child changes go to the base handler.
 * SetDefaults seeds three headers under fixed ids, FastSearch finds headers by id, and Headers
 * returns a copy taken under the context lock.
 */
using Briretec.Common.Utils;
using System.ComponentModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    using System;


    using Briretec.Mos.Core;
    using Briretec.Mos.Core.Aspects;
    using Briretec.Mos.Core.DataAddress;
    using Briretec.Mos.Core.Devices;
    using Briretec.Mos.Core.Devices.Runtime;
    using Briretec.Mos.Core.Devices.SubDevice;
    using Briretec.Mos.Core.Infrastructure;
    using Briretec.Mos.Core.Metadata;
    using Briretec.Mos.Core.ObjectModel;
    using Briretec.Mos.Core.Permissions;
    using Briretec.Mos.Core.Runtime;
    using Briretec.Mos.Core.Transactions;
    using Briretec.Mos.Stores.Common;
    using Briretec.Mos.Stores.DataConnectors.Runtime;
    using Briretec.Mos.Stores.Metadata;
    using System.Collections.Generic;
    using System.Linq;

    [MonObjectMetadata(typeof(MonConnectorMetadata), "RestChannelProperties", "ChannelPropertiesOrder")]
#pragma warning disable SA1201 // Elements should appear in the correct order
    [DisplayName("RESTful Connector")]
    public class MonRestChannel : MonEndpointDevice<MonRestChannelPrototype, IMonDataAddressBase>, IMonRestChannel, IMonCommonRestChannel, IMonDefaultInitializer, IMonHierarchicalNodeInternal<MonUidId, IMonRestSharedHeader>, IMonHierarchicalNode<IMonRestSharedHeader>, IMonProvideFastSearch


#pragma warning restore SA1201 // Elements should appear in the correct order
    {
        /// <summary>
        /// The owned header collection; it is created with this channel as its owner and is the
        /// sender checked in ChildItemsChangedCoreHandler.
        /// </summary>
        private readonly MonRestSharedHeaderCollection _restHeaders;

#pragma warning disable SA1202 // Elements must be ordered by access
#pragma warning disable SA1310
        /// <summary>
        /// Fixed id for the default Cache-Control header; both constructors assign the same value,
        /// so every channel's default header of this kind has the same id.
        /// </summary>
        private readonly MonUidId CacheControlHeaderGuid;
#pragma warning restore SA1310, SA1201, SA1202
#pragma warning disable SA1201
#pragma warning disable SA1310
        private readonly MonUidId UserAgentHeaderGuid;
#pragma warning restore SA1310, SA1201
#pragma warning disable SA1201
#pragma warning disable SA1310
        private readonly MonUidId AcceptHeaderGuid;
#pragma warning restore SA1310, SA1201

        protected MonRestChannel(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            // These three assignments are repeated in the other constructor, and the values must
            // stay identical in both.
            this.CacheControlHeaderGuid = new MonUidId(Guid.Parse("0CFA4CA7-FDD5-4A46-BF6D-428F64A3F2E4"));
            this.UserAgentHeaderGuid = new MonUidId(Guid.Parse("CAD69C8C-4E27-4959-9870-7348A2CA5569"));
            this.AcceptHeaderGuid = new MonUidId(Guid.Parse("2BC41D7F-3480-478D-A582-CAF1655F7715"));

            // A channel made this way starts with no headers; the defaults are added only when
            // SetDefaults runs.
            _restHeaders = new MonRestSharedHeaderCollection(this, Array.Empty<IMonRestSharedHeader>());
        }

        protected MonRestChannel(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices, IMonRestSharedHeader[] headers)
            : base(id, stamp, subDevices)
        {
            this.CacheControlHeaderGuid = new MonUidId(Guid.Parse("0CFA4CA7-FDD5-4A46-BF6D-428F64A3F2E4"));
            this.UserAgentHeaderGuid = new MonUidId(Guid.Parse("CAD69C8C-4E27-4959-9870-7348A2CA5569"));
            this.AcceptHeaderGuid = new MonUidId(Guid.Parse("2BC41D7F-3480-478D-A582-CAF1655F7715"));

            // The supplied headers become the initial contents of the collection.
            _restHeaders = new MonRestSharedHeaderCollection(this, headers);
        }

        public override bool CanBeLinked => false;

        protected override int DefaultRequestTimeout => 20000;

        /// <inheritdoc />
        public override MonRestChannelPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonRestChannelPrototype(this, settings);
        }

        /// <inheritdoc />
        protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
        {
            // Addresses cannot be parsed from a string on this channel, so any call ends in
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override Type[] SubDeviceTypes => MonConnectorCapabilities.Find(this.ConnectorType).ChildDeviceTypes;

        /// <summary>
        /// int.MaxValue is the largest value an int can hold, used here as the default
        /// items-per-read value.
        /// </summary>
        protected override int DefaultItemsPerRead => int.MaxValue;

        protected override int DefaultItemsPerWrite => int.MaxValue;

        protected override int DefaultPort => 80;

        protected override IMonRuntimeDeviceBase GetRuntimeInstanceImpl()
        {
            // The runtime object comes from the factory, keyed by the runtime interface and this
            // class.
            return MonRuntimeFactory.CreateInstance<IMonRestChannelRuntime, MonRestChannel>(this);
        }

        /// <summary>
        /// Gets the connector type.
        /// </summary>
        [MonIgnoreMetadata]
        public MonConnectorType ConnectorType => MonConnectorType.Rest;

        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            // A reference comparison picks out events raised by the header collection; the args
            // are cast to the header-typed form so subscribers of ChildItemsChanged get header
            // items.
            if (sender == _restHeaders)
            {
                this.HeaderListChanged?.Invoke(this, (IMonCollectionChangedArgs<IMonRestSharedHeader>)args);
            }
            else
            {
                // Changes from any other child collection, such as sub-devices, keep the base
                // handling.
                base.ChildItemsChangedCoreHandler(sender, args);
            }
        }

        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);

            // The null check lets this run while _restHeaders has not yet been assigned; in that
            // case only the base items are listed.
            if (_restHeaders != null)
            {
                items.AddRange(_restHeaders);
            }
        }

        /// <inheritdoc />
        public override MonPrototypeMode RuntimePrototyping => MonPrototypeMode.Deep;

        protected override MonWriteMode DefaultWriteMode => MonWriteMode.None;

        private event EventHandler<IMonCollectionChangedArgs<IMonRestSharedHeader>> HeaderListChanged;

        /// <summary>
        /// Subscribing through the interface is forwarded to the private HeaderListChanged event,
        /// which ChildItemsChangedCoreHandler raises.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonRestSharedHeader>> IMonHierarchicalNode<IMonRestSharedHeader>.ChildItemsChanged
        {
            add => this.HeaderListChanged += value;

            remove => this.HeaderListChanged -= value;
        }

        IMonObjectCollection<MonUidId, IMonRestSharedHeader> IMonHierarchicalNodeInternal<MonUidId, IMonRestSharedHeader>.Collection => _restHeaders;

        #region IMonProvideFastSearch

        /// <inheritdoc />
        IMonTrackingObject IMonProvideFastSearch.FastSearch(MonWeakPathPoint point)
        {
            if (point == null)
            {
                throw new ArgumentNullException("point");
            }

            // Only device-part points resolve here; the id is cast to MonUidId and looked up among
            // the headers, and any other point type throws ArgumentException.
            if (point.Type == MonObjectType.DevicePart)
            {
                return _restHeaders.GetItemById((MonUidId)point.Id);
            }

            throw new ArgumentException(string.Format("Unexpected type of weak point ({0})", point.Type), "point");
        }

        #endregion

        #region IMonDefaultInitializer

        /// <summary>
        /// Adds three headers under the fixed ids; the User-Agent value comes from the current
        /// branding settings.
        /// </summary>
        void IMonDefaultInitializer.SetDefaults()
        {
            this.AddHeader(this.CacheControlHeaderGuid, "Cache-Control", "no-cache");
            this.AddHeader(this.UserAgentHeaderGuid, "User-Agent", MonBranding.Current.HttpUserAgent);
            this.AddHeader(this.AcceptHeaderGuid, "Accept", "*/*");
        }

        #endregion

        #region Header(s)

        internal MonRestSharedHeader AddHeaderInternal(MonUidId id, MonInstanceOptions options)
        {
            // The header starts out as Content-Type with text/plain; AddHeader overwrites both
            // values, but a caller using this method alone keeps them.
            var res = new MonRestSharedHeader(this.Context, id, options, "Content-Type", "text/plain");

            _restHeaders.AddItem(res);

            return res;
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Add Shared Header")]
        internal IMonRestSharedHeader AddHeader(MonUidId id, string header, string text)
        {
            // The header is created with new-instance options and added to the collection first,
            // and only then are its name and value set.
            var res = AddHeaderInternal(id, MonInstanceOptions.AsNew());
            res.Header = header;
            res.Text = text;

            return res;
        }

        public IMonRestSharedHeader AddHeader(string header, string text)
        {
            // Each call gets a new id, so repeated calls with the same name and value add separate
            // headers.
            return AddHeader(MonUidId.CreateNew(), header, text);
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Remove Shared Header(s)")]
        protected void RemoveHeaders(MonUidId[] ids, MonObjectStamp[] stamps)
        {
            // Ids and stamps are passed as parallel arrays, matched by position.
            _restHeaders.RemoveItems(ids, stamps);
        }

        public void RemoveHeaders(IMonRestSharedHeader[] headers)
        {
            if (headers == null)
            {
                throw new ArgumentNullException("headers");
            }

            // Both arrays are built from the same sequence in the same order, so ids[i] and
            // stamps[i] describe the same header; a null element throws in these selectors.
            var ids = headers.Select(x => x.ID).ToArray();
            var stamps = headers.Select(x => x.Stamp).ToArray();

            RemoveHeaders(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Remove Shared Header(s)")]
        private void RemoveHeaders(int index, int count, MonObjectStamp uid)
        {
            if (_restHeaders != null)
            {
                _restHeaders.RemoveSpan(index, count, uid);
            }
        }

        public void RemoveHeaders(int index, int count)
        {
            // On an empty or unassigned collection nothing happens; otherwise the stamp of the
            // item returned for the index and count is read and passed on with the span.
            if (_restHeaders?.Count > 0)
            {
                var uid = _restHeaders.GetItemByIndex(index, count).Stamp;
                RemoveHeaders(index, count, uid);
            }
        }
        #endregion

        /// <summary>
        /// Gets a set of shared headers.
        /// </summary>
        [Category("Shared Headers")]
        [DisplayName("Shared Headers")]
        [MonChildContainer]
        public IMonRestSharedHeader[] Headers
        {
            get
            {
                // The copy is made while holding the context's SyncRoot, so callers get an array
                // they can iterate without taking the lock.
                lock (this.Context.SyncRoot)
                {
                    return _restHeaders.ToArray();
                }
            }
        }

        [MonAspectSettings(RelatedProperties = new string[] { nameof(OperationMode) })]
#pragma warning disable SA1202
#pragma warning disable SA1201
#pragma warning disable SA1310

        private MonRestChannelOperationMode _operationMode;

#pragma warning restore SA1310
#pragma warning restore SA1201
#pragma warning restore SA1202

        /// <summary>
        /// IsAllowed = true is set on the caller-access attribute, and the setter needs the
        /// UpdateDevice permission.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Operation Mode")]
        [Category("General")]
        [MonSubCategory("Main")]
        public MonRestChannelOperationMode OperationMode
        {
            get
            {
                return _operationMode;
            }

            set
            {
                // The value is stored as given, with no range check.
                _operationMode = value;
            }
        }
    }
}
