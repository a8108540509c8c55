/*
 * Models a configurable REST endpoint device that holds an endpoint URL, an HTTP method and a body
 * template, plus two owned child collections: request parameters and XPath namespace table items.
 * Change notifications from either collection reach ChildItemsChangedCoreHandler, which re-raises
 * them on a matching private event. The two explicit ChildItemsChanged interface events subscribe
 * to those private events. Public add and remove overloads create fresh ids, or collect ids and
 * stamps, and then delegate to attribute-marked overloads that work on the collections. The
 * Parameters and NsTable snapshots and FastSearch read the same two collections, and runtime
 * instances come from MonRuntimeFactory using deep prototyping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.DataConnectors
{
    [DisplayName("RESTful Endpoint")]
    [MonObjectMetadata(typeof(MonConnectorMetadata), "RestRequestProperties", "ImplRequestPropertiesOrder")]
    public class MonRestRequester : MonAbstractRequester<IMonRestChannel, IMonRuntimeDeviceBase, MonRestRequesterPrototype, IMonConnectorAddress>, IMonRestRequester,
        IMonHierarchicalNodeInternal<MonUidId, IMonRestParameter>, IMonHierarchicalNode<IMonRestParameter>, IMonProvideFastSearch,
        IMonHierarchicalNodeInternal<MonUidId, IMonNsTableItem>, IMonHierarchicalNode<IMonNsTableItem>
    {
        /// <summary>
        /// Owned by this requester: the constructors pass this to the collection and assign it
        /// exactly once.
        /// </summary>
        private readonly MonRestParameterCollection _restParameters;
        /// <summary>
        /// Namespace prefix/URI items kept separately from the parameters, but searched together
        /// with them by FastSearch.
        /// </summary>
        private readonly MonNsTableItemCollection _nsTable;

        /// <summary>
        /// Each MonAspectSettings attribute ties its backing field to the public property named in
        /// RelatedProperties.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "Template" })]
        private string _queryTemplate;

        [MonAspectSettings(RelatedProperties = new[] { "Endpoint" })]
        private string _endpoint;

        [MonAspectSettings(RelatedProperties = new[] { "HttpMethod" })]
        private MonRestRequestMethod _httpMethod;

        #region Events

        /// <summary>
        /// The raised parameter event.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonRestParameter>> ParameterListChanged;

        /// <summary>
        /// The raised nsTable event.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonNsTableItem>> NsTableChanged;

        #endregion Events

        #region Constructors

        // Constructor to be used in case of new object instantiating.
        protected MonRestRequester(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
            // A new object starts with empty child collections, unlike the cloning constructor
            // below.
            _restParameters = new MonRestParameterCollection(this, Array.Empty<IMonRestParameter>());
            _nsTable = new MonNsTableItemCollection(this, Array.Empty<IMonNsTableItem>());
            // The initial template text comes from the ODBC custom SQL requester's static helper,
            // so a new REST endpoint starts with the same default template comments.
            Template = MonCustomSqlRequester<IMonOdbcCustomSqlRuntime, IMonOdbcChannel, MonOdbcCustomSqlPrototype, IMonConnectorAddress>.GetDefaultQueryTemplateComments();
        }

        // Constructor to be used upon deep cloning.
        // ReSharper disable once TooManyArguments
        protected MonRestRequester(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices,
            IMonRestParameter[] parameters, IReadOnlyList<IMonNsTableItem> nsTable) : base(id, stamp, subDevices)
        {
            // When deep cloning, the collections wrap the supplied child items instead of starting
            // empty.
            _restParameters = new MonRestParameterCollection(this, parameters);
            _nsTable = new MonNsTableItemCollection(this, nsTable);
        }

        #endregion Constructors

        #region Overrided Properties

        /// <inheritdoc />
        protected override string DefaultTimestampName => "sample_timestamp";

        /// <inheritdoc />
        public override MonConnectorType ConnectorType => MonConnectorType.Rest;

        /// <inheritdoc />
        protected override MonTimestampOptions DefaultTimestampOptions => MonTimestampOptions.Rfc3339;

        /// <inheritdoc />
        protected override int DefaultItemsPerRead => Int32.MaxValue;

        /// <inheritdoc />
        protected override int DefaultItemsPerWrite => Int32.MaxValue;

        #endregion Overrided Properties

        #region Overrided Methods

        /// <summary>
        /// Each call builds a new prototype around this instance with the given settings.
        /// </summary>
        public override MonRestRequesterPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonRestRequesterPrototype(this, settings);
        }

        /// <inheritdoc />
        protected override IMonRuntimeDeviceBase GetRuntimeInstanceImpl()
        {
            // The runtime is created through the factory as an IMonRestRequestRuntime bound to
            // this configuration object.
            return MonRuntimeFactory.CreateInstance<IMonRestRequestRuntime, MonRestRequester>(this);
        }

        /// <inheritdoc />
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            // Routing is by reference identity of the sender. For example, a change in
            // _restParameters goes only to ParameterListChanged subscribers. The casts rely on
            // each collection raising args typed for its own item kind, and any other sender falls
            // through to the base handler.
            if (sender == _restParameters)
                ParameterListChanged?.Invoke(this, (IMonCollectionChangedArgs<IMonRestParameter>) args);
            else
            if (sender == _nsTable)
                NsTableChanged?.Invoke(this, (IMonCollectionChangedArgs<IMonNsTableItem>)args);
            else
                base.ChildItemsChangedCoreHandler(sender, args);
        }

        /// <inheritdoc />
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            // Base children are added first, then parameters, then namespace items, so the list
            // keeps that order.
            base.FillChildItems(items);
            // The null checks cover a call made before the constructor has assigned the readonly
            // collections.
            if (_restParameters != null)
                items.AddRange(_restParameters);
            if (_nsTable != null)
                items.AddRange(_nsTable);
        }

        /// <inheritdoc />
        public override MonPrototypeMode RuntimePrototyping => MonPrototypeMode.Deep;

        /// <inheritdoc />
        protected override MonWriteMode DefaultWriteMode => MonWriteMode.Atomic;

        #endregion Overrided Methods

        #region IMonHierarchicalNode<IMonRestParameter> Members

        /// <inheritdoc />
        event EventHandler<IMonCollectionChangedArgs<IMonRestParameter>> IMonHierarchicalNode<IMonRestParameter>.
            ChildItemsChanged
        {
            // Subscriptions through the interface are forwarded to the private event, so
            // subscribers receive exactly what ChildItemsChangedCoreHandler raises for parameter
            // changes.
            add => ParameterListChanged += value;
            remove => ParameterListChanged -= value;
        }

        /// <inheritdoc />
        IMonObjectCollection<MonUidId, IMonRestParameter> IMonHierarchicalNodeInternal<MonUidId, IMonRestParameter>.
            Collection => _restParameters;

        #endregion IMonHierarchicalNode<IMonRestParameter> Members

        #region IMonHierarchicalNode<IMonNsTableItem> Members

        /// <inheritdoc />
        event EventHandler<IMonCollectionChangedArgs<IMonNsTableItem>> IMonHierarchicalNode<IMonNsTableItem>.
            ChildItemsChanged
        {
            // Same forwarding as for parameters, but for namespace table changes.
            add => NsTableChanged += value;
            remove => NsTableChanged -= value;
        }

        /// <inheritdoc />
        IMonObjectCollection<MonUidId, IMonNsTableItem> IMonHierarchicalNodeInternal<MonUidId, IMonNsTableItem>.
            Collection => _nsTable;

        #endregion IMonHierarchicalNode<IMonNsTableItem> Members

        #region IMonProvideFastSearch Members

        /// <inheritdoc />
        IMonTrackingObject IMonProvideFastSearch.FastSearch(MonWeakPathPoint point)
        {
            // A null point is rejected before its Type is read.
            if (point == null)
                throw new ArgumentNullException(nameof(point));
            switch (point.Type)
            {
                // Parameters and namespace items are both DevicePart children keyed by MonUidId,
                // so one point id is tried against both collections.
                case MonObjectType.DevicePart:
                {
                    var restParameter = _restParameters.GetItemById((MonUidId)point.Id);
                    // If no parameter matches (the lookup yields null), the namespace table lookup
                    // runs, and its result, found or null, is returned.
                    return (IMonTrackingObject)restParameter ?? _nsTable.GetItemById((MonUidId)point.Id);
                }
                default:
                    // Any other point type is an error instead of a null result.
                    throw new ArgumentException(string.Format("Unexpected type of weak point ({0})", point.Type), nameof(point));
            }
        }

        #endregion IMonProvideFastSearch Members

        #region Configuration

        /// <summary>
        /// Template of the query to be executed.
        /// </summary>
        [DisplayName("Template")]
        [Category("Body Template")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string Template
        {
            get => _queryTemplate;
            set => _queryTemplate = value;
        }

        /// <summary>
        /// URL of the HTTP server to request.
        /// </summary>
        [DisplayName("Endpoint")]
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string Endpoint
        {
            get => _endpoint;
            set => _endpoint = value;
        }

        /// <summary>
        /// Describes which HTTP protocol method is used to invoke the request.
        /// </summary>
        [Category("General")]
        [MonSubCategory("Main")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public MonRestRequestMethod HttpMethod
        {
            get => _httpMethod;
            set => _httpMethod = value;
        }

        #endregion Configuration

        #region Parameters

        /// <inheritdoc />
        [MonChildContainer]
        [Category("Message Data")]
        [DisplayName("Message Data")]
        public IMonRestParameter[] Parameters
        {
            get
            {
                // Copying under the shared context lock keeps the snapshot from being taken
                // mid-change, and the caller gets a separate array rather than the live
                // collection.
                lock (Context.SyncRoot)
                    return _restParameters.ToArray();
            }
        }

        /// <summary>
        /// Adds new parameter internal.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="options">The options.</param>
        /// <returns>The new parameter.</returns>
        internal MonRestParameter AddParameterInternal(MonUidId id, MonInstanceOptions options)
        {
            // The options are passed straight to the parameter constructor; AddParameter passes
            // AsNew.
            var parameter = new MonRestParameter(Context, id, options);
            // The item joins the collection right after construction and before any of its
            // properties are set.
            _restParameters.AddItem(parameter);
            return parameter;
        }

        /// <summary>
        /// Adds new parameter.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="kind">The kind.</param>
        /// <returns>The new parameter.</returns>
        [MonCallerAccess, MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Add REST parameter")]
        internal IMonRestParameter AddParameter(MonUidId id, string name, string value, MonRestParameterKind kind)
        {
            // Name, Value and Kind are assigned after the item is already in the collection.
            var parameter = AddParameterInternal(id, MonInstanceOptions.AsNew());
            parameter.Name = name;
            parameter.Value = value;
            parameter.Kind = kind;
            return parameter;
        }

        /// <inheritdoc />
        public IMonRestParameter AddParameter()
        {
            // Default example: a fresh id, name "par", value "value", sent as a query parameter.
            return AddParameter(MonUidId.CreateNew(), "par", "value", MonRestParameterKind.QueryParam);
        }

        /// <inheritdoc />
        public IMonRestParameter AddParameter(string name, string value, MonRestParameterKind kind)
        {
            // Callers supply the content, and only the id is generated.
            return AddParameter(MonUidId.CreateNew(), name, value, kind);
        }

        /// <summary>
        /// Removes existing parameter(s).
        /// </summary>
        /// <param name="ids">The identifiers.</param>
        /// <param name="stamps">The stamps.</param>
        [MonCallerAccess, MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Remove REST parameter(s)")]
        protected void RemoveParameters(MonUidId[] ids, MonObjectStamp[] stamps)
        {
            // ids and stamps are parallel arrays, where position i of each describes the same
            // parameter.
            _restParameters.RemoveItems(ids, stamps);
        }

        /// <inheritdoc />
        public void RemoveParameters(IList<IMonRestParameter> @params)
        {
            if (@params == null)
                throw new ArgumentNullException(nameof(@params));
            // Both arrays are projected from the same list in the same order, which keeps them
            // aligned. An empty list gives two empty arrays.
            var ids = @params.Select(x => x.ID).ToArray();
            var stamps = @params.Select(x => x.Stamp).ToArray();
            RemoveParameters(ids, stamps);
        }

        /// <summary>
        /// Removes existing parameter(s).
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <param name="uid">The uid.</param>
        [MonCallerAccess, MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Remove REST parameter(s)")]
        private void RemoveParameters(int index, int count, MonObjectStamp uid)
        {
            // The null-conditional call turns this into a no-op if the collection is absent.
            _restParameters?.RemoveSpan(index, count, uid);
        }

        /// <inheritdoc />
        public void RemoveParameters(int index, int count)
        {
            // A null collection makes the comparison false, so nothing happens when the collection
            // is null or empty, whatever index is given.
            if (_restParameters?.Count > 0)
            {
                // The stamp passed on as uid comes from GetItemByIndex(index, count). For example,
                // with three parameters, RemoveParameters(1, 2) reads that stamp and then removes
                // the span starting at index 1 with count 2.
                var stamp = _restParameters.GetItemByIndex(index, count).Stamp;
                RemoveParameters(index, count, stamp);
            }
        }

        #endregion Parameters

        #region Namespace Table

        /// <inheritdoc />
        [MonChildContainer]
        [Category("General")]
        [MonSubCategory("XPath")]
        public IMonNsTableItem[] NsTable
        {
            get
            {
                // Same locked snapshot copy as Parameters, but of the namespace table.
                lock (Context.SyncRoot)
                    return _nsTable.ToArray();
            }
        }

        /// <summary>
        /// Adds new nsTableItem.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="options">The options.</param>
        /// <returns>The new nsTableItem.</returns>
        internal MonNsTableItem AddNsTableItemInternal(MonUidId id, MonInstanceOptions options)
        {
            // Mirrors AddParameterInternal: construct with the options, then add to the namespace
            // collection.
            var nsTableItem = new MonNsTableItem(Context, id, options);
            _nsTable.AddItem(nsTableItem);
            return nsTableItem;
        }

        /// <summary>
        /// Adds new nsTableItem.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="uri">The name.</param>
        /// <returns>The new nsTableItem.</returns>
        [MonCallerAccess, MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Add namespace item")]
        internal IMonNsTableItem AddNsItem(MonUidId id, string prefix, string uri)
        {
            // Prefix and Uri are set after the item is already in the table.
            var nsItem = AddNsTableItemInternal(id, MonInstanceOptions.AsNew());
            nsItem.Prefix = prefix;
            nsItem.Uri = uri;
            return nsItem;
        }

        /// <inheritdoc />
        public IMonNsTableItem AddNsItem()
        {
            // Default example: a fresh id, prefix "soap" and the fixed URI shown.
            return AddNsItem(MonUidId.CreateNew(), "soap", "http://xmlsoap.org");
        }

        /// <inheritdoc />
        public IMonNsTableItem AddNsItem(string prefix, string uri)
        {
            return AddNsItem(MonUidId.CreateNew(), prefix, uri);
        }

        /// <summary>
        /// Removes existing nsTableItems.
        /// </summary>
        /// <param name="ids">The identifiers.</param>
        /// <param name="stamps">The stamps.</param>
        [MonCallerAccess, MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Remove namespace item(s)")]
        protected void RemoveNsItems(MonUidId[] ids, MonObjectStamp[] stamps)
        {
            // Same parallel id/stamp contract as RemoveParameters.
            _nsTable.RemoveItems(ids, stamps);
        }

        /// <inheritdoc />
        public void RemoveNsItems(IList<IMonNsTableItem> nsItems)
        {
            if (nsItems == null)
                throw new ArgumentNullException(nameof(nsItems));
            // Ids and stamps come from one list in one order, so they stay paired.
            var ids = nsItems.Select(x => x.ID).ToArray();
            var stamps = nsItems.Select(x => x.Stamp).ToArray();
            RemoveNsItems(ids, stamps);
        }

        /// <summary>
        /// Removes existing nsTableItems.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <param name="uid">The uid.</param>
        [MonCallerAccess, MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Remove namespace item(s)")]
        private void RemoveNsItems(int index, int count, MonObjectStamp uid)
        {
            // The null-conditional call makes this a no-op when the table is absent.
            _nsTable?.RemoveSpan(index, count, uid);
        }

        /// <inheritdoc />
        public void RemoveNsItems(int index, int count)
        {
            // Does nothing when the table is null or empty, matching RemoveParameters(int, int).
            if (_nsTable?.Count > 0)
            {
                // The stamp read via GetItemByIndex(index, count) is handed to RemoveSpan together
                // with the same index and count.
                var stamp = _nsTable.GetItemByIndex(index, count).Stamp;
                RemoveNsItems(index, count, stamp);
            }
        }

        #endregion Namespace Table
    }
}
