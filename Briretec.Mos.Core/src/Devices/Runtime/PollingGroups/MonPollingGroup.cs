/*
 * Keeps the addresses of one polling group in a sorted keyed collection and polls them through a
 * subclass. On failure it produces fallback values for every address. Initialize must run before
 * any other member, because it creates the collection that attach, detach, lookup and the
 * Addresses view all read. Attach and detach keep a count of tags per address and drop an address
 * once its last tag leaves. Subclasses hook into attach and detach through the interceptors, and
 * they report changes to the group layout through HasChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MoreLinq.Extensions;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public abstract class MonPollingGroup<TDriver, TDevice, TBaseAddress, TOptions, TGroupKey>
        : IMonPollingGroup<TDriver, TDevice, TBaseAddress, TOptions, TGroupKey>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
        where TOptions : MonPollingGroupOptions<TBaseAddress>
    {
        /// <summary>
        /// Stays set across failed polls after the first one, so that only the first failure in a
        /// row is logged. The next successful poll clears it.
        /// </summary>
        private bool _hasPollingGroupError;

        /// <summary>
        /// Null until Initialize runs, and it is keyed by the address taken from each info.
        /// </summary>
        private MonSortedKeyedCollection<TBaseAddress, MonPollingAddressInfo> _addresses;

        protected MonPollingGroup([NotNull] IMonRuntimeDeviceBase owner)
        {
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }

        protected virtual void DisposeCore()
        {
        }

        public void Dispose()
        {
            DisposeCore();
        }

        protected virtual void InitializeCore(TOptions options)
        {
        }

        public void Initialize(TOptions options)
        {
            // The collection is built before InitializeCore and CreateGroupKey run, because both
            // of them read Addresses.
            _addresses = new MonSortedKeyedCollection<TBaseAddress, MonPollingAddressInfo>(x => (TBaseAddress)x.AddressInfo.Address, options.Items.Select(x=>x.Item2), options.Comparer);
            InitializeCore(options);
            Key = CreateGroupKey();
        }

        protected abstract TGroupKey CreateGroupKey();

        public abstract bool CanBeAttached(TBaseAddress address);

        /// <summary>
        /// Maps a MonPollingGroupException to one fallback value per address. Any other exception
        /// passes out to the caller unchanged.
        /// </summary>
        public async Task<MonAddressValueSetCollection> PollAsync(MonPollOptions<TDevice,TDriver> options)
        {
            MonAddressValueSetCollection valueCollection;
            bool keepLast;
            try
            {
                valueCollection = await PollCoreAsync(options).ConfigureAwait(false);
                _hasPollingGroupError = false;
                // A null or empty result counts as neither a good nor a bad response, and a null
                // result is returned as null.
                if (valueCollection?.Any()==true)
                {
                    Owner.DiagnosticService.UpdateGoodResponses(); 
                }
            }
            catch (MonPollingGroupException e)
            {
                Owner.DiagnosticService.UpdateBadResponses();
                
                if (!_hasPollingGroupError)
                {
                    Owner.Log(e.Message, MonLogEventType.Error);
                    _hasPollingGroupError = true;
                }

                // The device decides from the failure status whether the fallback values should
                // keep the last known value.
                keepLast = options.Device.TranslateToKeepValue(e.Status);
                valueCollection = new MonAddressValueSetCollection(Addresses.Count);

                // Every attached address gets a fallback value that carries the exception's
                // status, time and inner exception, so callers see a value for each address.
                Addresses.ForEach(p =>
                {
                    var address = p.Key;
                    var addressInfo = p.Value;
                    var value = MonRawValueState.Fallback(address.DataType, e.Status, e.UtcTime, e.InnerException, keepLast);
                    var set = new MonAddressValueSet(address, value, addressInfo);
                    valueCollection.Add(set);
                });
            }

            return valueCollection;
        }

        [ItemCanBeNull]
        protected abstract Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<TDevice, TDriver> @params);

        protected virtual void BeforeAttachInterceptor(MonObtainerModifyInfo<TBaseAddress> args)
        {
        }

        protected virtual void AfterAttachInterceptor(MonObtainerModifyInfo<TBaseAddress> attachInfo)
        {
        }

        protected virtual void BeforeDetachInterceptor(MonObtainerModifyInfo<TBaseAddress> args)
        {
        }

        protected virtual void AfterDetachInterceptor(MonObtainerModifyInfo<TBaseAddress> args)
        {
        }

        public virtual bool TryGetInfo(TBaseAddress address, out MonPollingAddressInfo info) => _addresses.TryGetValue(address, out info);

        public void AttachAddress(MonObtainerAttach<TBaseAddress> attach)
        {
            var prototype = attach.Address;

            BeforeAttachInterceptor(attach);
            // When the address already exists, only the tag is added. The list does not reject
            // duplicates, so attaching the same tag twice stores it twice.
            if (_addresses.TryGetValue(prototype, out var existedAddress))
            {
                existedAddress.Tags.Add(attach.Tag);
            }
            else
            {
                MonPollingAddressInfo created = new(attach.Tag, attach.Info);
                _addresses.Add(created);
            }

            AfterAttachInterceptor(attach);
        }

        public void DetachAddress(MonObtainerDetach<TBaseAddress> detach)
        {
            var address = detach.Address;

            if (_addresses.TryGetValue(address, out var addressInfo))
            {
                BeforeDetachInterceptor(detach);
                addressInfo.Tags.Remove(detach.Tag);
                // The address is removed only once no tags remain, so other tags on the same
                // address keep it polled.
                if (addressInfo.TagCount == 0)
                {
                    _addresses.Remove(addressInfo);
                }

                AfterDetachInterceptor(detach);
            }
            else
            {
                // Detaching an address this group does not hold signals a change, and the
                // interceptors are not called.
                detach.HasChanges.TurnOn();
            }
        }

        public virtual void Restore(MonRuntimeValueStatus causeOfRestore)
        {
        }

        public IEnumerable<(IMonDataAddressPrototype, MonPollingAddressInfo)> GetAddresses() => _addresses.Select(x => (x.AddressInfo.Address, x));

        public bool IsEmpty => _addresses.Count == 0;

        public bool HasError => _hasPollingGroupError;

        public TGroupKey Key { get; private set; }

        public IMonRuntimeDeviceBase Owner { get; }

        /// <summary>
        /// A live read-only view, so later attach and detach calls show through it.
        /// </summary>
        public IReadOnlyDictionary<TBaseAddress, MonPollingAddressInfo> Addresses => _addresses.AsDictionaryView();
    }
}
