/*
 * Manages the series' single store address, held in a one-item container that is created on first
 * use. SetStoreAddressCore checks the address against the current provider, stores it and
 * refreshes history access rights. Addresses created by type name go through that method. The
 * prototype overload instead recreates the address from the prototype, with this series as owner.
 * Container changes reach subscribers through StoreAddressChanged, which the main class's
 * child-change handler raises.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries.Validation;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.TimeSeries
{
    partial class MonTimeSeries
    {
        [MonChildContainer]
        [JsonProperty(STORE_ADDRESS_MIN_NAME)]
        [Category("General")]
        [DisplayName("Address/ID")]
        public IMonStoreAddress StoreAddress => _storeAddressContainer?.Get();

        internal void SetStoreAddressCore([NotNull]IMonStoreAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }

            // With no provider any address type is accepted. With one, an unsupported type throws
            // before the container is touched, so the previous address stays.
            if (StoreProvider != null && StoreProvider.IsSupportedAddressTypes(address.GetType()) == false)
            {
                throw new ArgumentException(Resources.Error_MonTag_AttemptToSetUnsupportedAddress);
            }

            // The container is created here on first use, when the rebuild constructor was not
            // given an address.
            if (_storeAddressContainer == null)
            {
                _storeAddressContainer = new MonFieldContainerCollection<MonSingleId, IMonStoreAddress, MonTimeSeries>(this,
                    null, new[] { nameof(StoreAddress) });
            }
            _storeAddressContainer.Set(address);

            // Access rights depend on the address, so they are refreshed after every successful
            // set.
            RefreshHistoryAccessRights();
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Set store address")]
        private IMonStoreAddress SetStoreAddressPrivate([NotNull] string typeName)
        {
            // Creates the address from its type name with this context and AsNew options. The
            // extra out value is discarded.
            var address = MonMosUtils.CreateInstanceHelper<IMonStoreAddress>(
                typeName,
                new object[] { Context, MonInstanceOptions.AsNew() },
                out _);
            SetStoreAddressCore(address);
            // The address is read back from the container rather than returning the local value.
            return StoreAddress;
        }

        public T SetStoreAddress<T>() where T : IMonStoreAddress
        {
            // Passes T's short qualified name, so the cast holds when the created address is of
            // type T.
            return (T)SetStoreAddressPrivate(MonReflectionUtils.GetShortQualifiedName(typeof(T)));
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Set store address")]
        private IMonStoreAddress SetStoreAddressPrivate([NotNull] IMonStoreAddressPrototype prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException(nameof(prototype));
            }

            // Recreates the address as a prototyped child of this series under the single child
            // id, and casts the result.
            return (IMonStoreAddress)((IMonObjectPrototypeInternal)prototype).Recreate(
                this,
                MonSingleId.Id,
                MonInstanceOptions.AsPrototyped());
        }

        public IMonStoreAddress SetStoreAddress([NotNull]IMonStoreAddressPrototype prototype)
        {
            return SetStoreAddressPrivate(prototype);
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Reset store address")]
        public void ResetStoreAddress()
        {
            // A series that never had a container has nothing to reset.
            if (_storeAddressContainer != null)
            {
                _storeAddressContainer.Reset();
            }
        }

        /// <inheritdoc/>
        event EventHandler<IMonCollectionChangedArgs<IMonStoreAddress>> IMonHierarchicalNode<IMonStoreAddress>.ChildItemsChanged
        {
            add => StoreAddressChanged += value;
            remove => StoreAddressChanged -= value;
        }

        /// <inheritdoc/>
        IMonObjectCollection<MonSingleId, IMonStoreAddress> IMonHierarchicalNodeInternal<MonSingleId, IMonStoreAddress>.Collection => _storeAddressContainer;

        /// <summary>
        /// Private backing event behind the explicit ChildItemsChanged above.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonStoreAddress>> StoreAddressChanged;

        /// <summary>
        /// Raises <see cref="StoreAddressChanged"/> event.
        /// </summary>
        protected virtual void RaiseStoreAddressChanged(IMonCollectionChangedArgs<IMonStoreAddress> e)
        {
            StoreAddressChanged?.Invoke(this, e);
        }
    }
}
