/*
 * Typed polling group: initialized with options, it takes address attach and detach records,
 * answers per-address checks and info, and polls with device and driver options into an address
 * value set collection that may be null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    /// <summary>
    /// TOptions is contravariant and TGroupKey covariant: a group taking base options converts to
    /// one taking derived options, and a reference-type key converts to a base key type.
    /// </summary>
    public interface IMonPollingGroup<TDriver, TDevice, TBaseAddress, in TOptions, out TGroupKey> : IMonPollingGroupBase
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
        where TOptions : MonPollingGroupOptions<TBaseAddress>
    {
        void Initialize(TOptions options);

        void AttachAddress(MonObtainerAttach<TBaseAddress> attach);

        void DetachAddress(MonObtainerDetach<TBaseAddress> detach);

        bool CanBeAttached(TBaseAddress address);

        bool TryGetInfo(TBaseAddress address, out MonPollingAddressInfo info);

        [ItemCanBeNull]
        Task<MonAddressValueSetCollection> PollAsync(MonPollOptions<TDevice, TDriver> options);

        TGroupKey Key { get; }

        IReadOnlyDictionary<TBaseAddress, MonPollingAddressInfo> Addresses { get; }
    }
}
