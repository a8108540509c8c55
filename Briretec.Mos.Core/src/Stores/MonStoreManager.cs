/*
 * Manages the store providers held by a context: it builds the provider collection from the object
 * tree, creates new providers by type name through reflection, and deletes, clears or copies them.
 * Public entry points gather the ids, stamps or concurrency check the collection needs, then call
 * private methods that carry caller-access and permission attributes and apply the change to the
 * collection. Collection changes reach subscribers through the explicitly implemented
 * ChildItemsChanged event. Providers are only created from types whose assembly passes a signature
 * check and that declare a non-public constructor taking the context, id and options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Stores
{
    public sealed class MonStoreManager : MonManagerBase<MonRuntimeStoreManager, MonManagerPrototype<MonStoreManager>>,
        IMonHierarchicalNodeInternal<MonTextId, IMonStoreProvider>
    {
        /// <summary>
        /// Fixed identifier passed to the base constructor as this manager's id.
        /// </summary>
        public static readonly MonTextId StoreManagerId = new MonTextId("StoreManager");

        /// <summary>
        /// The context holds one such manager, always under StoreManagerId.
        /// </summary>
        internal MonStoreManager([NotNull] IMonContext context, MonInstanceOptions options)
            : base(context, StoreManagerId, options)
        {
        }

        /// <summary>
        /// Null until FillCore runs; the delete and clear members treat null as nothing to do.
        /// </summary>
        private MonStoreProviderCollection _storeProviderCollection;

        protected override void FillCore(IMonObjectTreeInfo objectTree)
        {
            // SlotNumber and the provider collection both come from the object tree's DataStores
            // section.
            SlotNumber = objectTree.DataStores.SlotNumber;
            _storeProviderCollection =
                new MonStoreProviderCollection(this, objectTree.DataStores.StoreProviders);
        }

        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);
            if (_storeProviderCollection != null)
            {
                // Providers are appended after the base class's own child items.
                items.AddRange(_storeProviderCollection);
            }
        }

        protected override void ChildItemsChangedCoreHandler(
            object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            // The provider collection is the only expected sender: its change arguments are cast
            // to the provider-typed form and forwarded, while any other sender raises
            // ArgumentException.
            if (ReferenceEquals(_storeProviderCollection, sender))
            {
                RaiseStoreProviderChanged((IMonCollectionChangedArgs<IMonStoreProvider>) e);
            }
            else
            {
                throw new ArgumentException(nameof(e));
            }
        }

        public override MonManagerPrototype<MonStoreManager>
            GetKnownPrototype(MonPrototypeSettings settings) =>
            new MonManagerPrototype<MonStoreManager>(this, settings.Mode);

        #region IMonHierarchicalNode

        /// <summary>
        /// Private event backing the explicit interface event, so subscribers attach through
        /// IMonHierarchicalNode rather than through the manager's public members.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonStoreProvider>> ChildItemsChanged;

        private void RaiseStoreProviderChanged(IMonCollectionChangedArgs<IMonStoreProvider> e)
        {
            ChildItemsChanged?.Invoke(this, e);
        }

        event EventHandler<IMonCollectionChangedArgs<IMonStoreProvider>>
            IMonHierarchicalNode<IMonStoreProvider>.ChildItemsChanged
        {
            add => ChildItemsChanged += value;
            remove => ChildItemsChanged -= value;
        }

        IMonObjectCollection<MonTextId, IMonStoreProvider>
            IMonHierarchicalNodeInternal<MonTextId, IMonStoreProvider>.Collection =>
            _storeProviderCollection;

        [MonChildContainer]
        public IMonStoreProvider[] StoreProviders
        {
            get
            {
                // Copies the collection under the context's lock, so callers get a snapshot they
                // can enumerate without holding the lock.
                lock (Context.SyncRoot)
                {
                    return _storeProviderCollection.ToArray();
                }
            }
        }

        #endregion IMonHierarchicalNode

        private IMonStoreProvider CreateStoreProviderInstance(
            [NotNull] MonTextId id, [NotNull] string typeName, MonInstanceOptions options)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (typeName == null)
            {
                throw new ArgumentNullException(nameof(typeName));
            }

            // Type.GetType returns null for a name it cannot resolve, which is turned into an
            // ArgumentException here; this check and the signature check below throw before the
            // try block, so neither is wrapped.
            var type = Type.GetType(typeName);
            if (type == null)
            {
                throw new ArgumentException(string.Format(
                    Resources.Error_Commonl_UnableToFindType, typeName));
            }

            // Only types from assemblies that pass the Briretec signature check may become
            // providers here.
            if (!BriretecUtils.IsBriretecSignedAssembly(type.Assembly))
            {
                //*** Diese Instanz würde sich in den Mos-RT automatisch integriert, 
                //*** aber den Benutzer scheinbar nicht bekannt gewesen ist.
                throw new ArgumentException(nameof(typeName));
            }

            try
            {
                // Without the Public flag only non-public constructors are considered, so a
                // provider type must declare a non-public instance constructor accepting context,
                // id and options in that order.
                var bindingFlags = System.Reflection.BindingFlags.Instance |
                                   System.Reflection.BindingFlags.NonPublic;
                var instance = Activator.CreateInstance(
                    type, bindingFlags, null, new object[] {Context, id, options}, null) as IMonStoreProvider;

                if (instance == null)
                {
                    throw new InvalidOperationException(string.Format(
                        Resources.Error_Common_UnableToCast,
                        typeName, nameof(IMonStoreProvider)));
                }

                // The new provider is added to the collection before it is returned, so creating
                // it also registers it with this manager.
                _storeProviderCollection.AddItem(instance);
                return instance;
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including the cast check above and a failing
                // AddItem, is rethrown as InvalidOperationException carrying only the inner
                // message; the original exception is not attached.
                throw new InvalidOperationException(
                    string.Format(Resources.Error_Common_UnableToCreateInstance, ex.Message));
            }
        }

        /// <summary>
        /// Internal path that lets the caller choose the instance options and does not go through
        /// the attributed CreateStoreProvider method; the type name comes from T itself.
        /// </summary>
        internal T CreateStoreProviderInternal<T>(
            MonTextId id, MonInstanceOptions options)
            where T : IMonStoreProvider =>
            (T) CreateStoreProviderInstance(
                id, MonReflectionUtils.GetShortQualifiedName(typeof(T)), options);

        /// <summary>
        /// Both public create overloads end here, so providers created through them always use
        /// MonInstanceOptions.AsNew().
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonStorePermissions.CreateStore)]
        [DisplayName("Create store")]
        private IMonStoreProvider CreateStoreProvider(
            [NotNull] MonTextId id, [NotNull] string typeName)
        {
            return CreateStoreProviderInstance(id, typeName, MonInstanceOptions.AsNew());
        }

        public TStore CreateStoreProvider<TStore>(MonTextId id)
            where TStore : IMonStoreProvider =>
            (TStore) CreateStoreProvider(id, MonReflectionUtils.GetShortQualifiedName(typeof(TStore)));

        public IMonStoreProvider CreateStoreProvider(MonTextId id, Type storeProviderType) =>
            CreateStoreProvider(id, MonReflectionUtils.GetShortQualifiedName(storeProviderType));

        public void DeleteStoreProvider([NotNull] IMonStoreProvider storeProvider)
        {
            if (storeProvider == null)
            {
                throw new ArgumentNullException(nameof(storeProvider));
            }

            // A single provider is deleted through the batch path as one-element id and stamp
            // arrays.
            DeleteStoreProviders(new[] {storeProvider.ID}, new[] {storeProvider.Stamp});
        }

        /// <summary>
        /// ids and stamps are parallel lists, so the stamp at each position belongs to the id at
        /// the same position; nothing happens before the collection exists.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.DeleteStore)]
        [DisplayName("Delete data store(s)")]
        private void DeleteStoreProviders(
            IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            _storeProviderCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteStoreProviders([NotNull] IList<IMonStoreProvider> dataStores)
        {
            if (dataStores == null)
            {
                throw new ArgumentNullException(nameof(dataStores));
            }

            // Both projections keep the input order, which preserves the id and stamp pairing the
            // private method relies on.
            var ids = dataStores.Select(x => x.ID).ToArray();
            var stamps = dataStores.Select(x => x.Stamp).ToArray();
            DeleteStoreProviders(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(MonStorePermissions.DeleteStore)]
        [DisplayName("Delete data store(s)")]
        private void DeleteDataStoresPrivate(int index, int count, MonObjectStamp uid)
        {
            _storeProviderCollection?.RemoveSpan(index, count, uid);
        }

        public void DeleteDataStores(int index, int count)
        {
            // Nothing happens when the collection is empty or not yet filled.
            if (_storeProviderCollection?.Count > 0)
            {
                // The stamp comes from GetItemByIndex for the same index and count and is passed
                // to RemoveSpan together with them.
                var uid = _storeProviderCollection.GetItemByIndex(index, count).Stamp;
                DeleteDataStoresPrivate(index, count, uid);
            }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.DeleteStore)]
        [DisplayName("Clear store")]
        private void ClearDataSoresPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils<MonTextId, IMonStoreProvider>(_storeProviderCollection, check);
        }

        public void ClearDataSores()
        {
            if (_storeProviderCollection?.Count > 0)
            {
                // The collection's last concurrency check is captured here and passed to
                // ClearUtils along with the collection; an empty or missing collection skips the
                // call.
                ClearDataSoresPrivate(_storeProviderCollection.GetLastConcurrencyCheck());
            }
        }

        /// <summary>
        /// Copies one provider by wrapping the id and source path into one-element arrays for
        /// Recreate with deep prototype settings, then returning its only result.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.CreateStore | MonStorePermissions.UpdateStore)]
        [DisplayName("Copy data store")]
        public IMonStoreProvider CopyStoreProvider(MonTextId id, MonStrongPath path) =>
            this.Recreate<IMonStoreProvider, MonTextId>(
                new[] {id}, new[] {path}, Context, MonPrototypeSettings.Deep)[0];

        /// <summary>
        /// newIds and paths are matched by position, one new id per source path.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.CreateStore | MonStorePermissions.UpdateStore)]
        [DisplayName("Copy data store(s)")]
        public IMonStoreProvider[] CopyStoreProviders(
            [NotNull] MonTextId[] newIds, [NotNull] MonStrongPath[] paths) =>
            this.Recreate<IMonStoreProvider, MonTextId>(newIds, paths, Context, MonPrototypeSettings.Deep);

        [MonCallerAccess]
        [MonPermission(MonStorePermissions.CreateStore | MonStorePermissions.UpdateStore)]
        [DisplayName("Copy data store(s)")]
        private IMonStoreProvider[] CopyDataStoresPrivate(
            IList<MonTextId> ids, MonStrongPath sourcePath, int index, int count,
            MonObjectStamp checker) =>
            this.RecreateSpan<IMonStoreProvider, MonTextId>(null, ids, sourcePath, index, count, checker, MonPrototypeSettings.Deep);

        public IMonStoreProvider[] CopyDataStores(IList<MonTextId> ids, int index, int count)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }

            // The stamp is read through the explicit interface Collection, which is the same
            // provider collection, and the source path is this manager's own object path.
            var checker = ((IMonHierarchicalNodeInternal<MonTextId, IMonStoreProvider>)this).Collection.GetItemByIndex(index, count).Stamp;
            var path = this.GetObjectPath();
            return CopyDataStoresPrivate(ids, path, index, count, checker);
        }

        /// <summary>
        /// Builds the runtime counterpart bound to this manager.
        /// </summary>
        protected override MonRuntimeStoreManager GetRuntimeInstanceImpl() =>
            new MonRuntimeStoreManager(this);
    }
}
