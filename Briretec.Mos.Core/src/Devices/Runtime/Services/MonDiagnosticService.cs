/*
 * Tracks a device's response statistics and communication state in a TInfo object and mirrors each
 * field into a runtime statistic property. The constructor creates TInfo, binds one projection per
 * field and seeds it. The update methods then change the TInfo field first and push the new value
 * to its projection, so the two match. SetCommunicationState also reports an established link to
 * the owner's channel and raises CommunicationStateChanged only on an actual change.
 */
using System;
using System.Linq.Expressions;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public abstract class MonDiagnosticService<TDevice, TInfo> :
        MonCycleService<TDevice>,
        IMonDiagnosticService
        where TDevice : IMonDevicePrototype
        where TInfo : MonDiagnosticInfo, new()
    {
        #region Ctors

        protected MonDiagnosticService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
            // TInfo comes from new(), so a derived info type needs a parameterless constructor and
            // starts with all fields at their defaults.
            Instance = new TInfo();

            var goodResponsesProperty = Instance.GetPropertyInfo(x => x.GoodResponses);
            _goodResponses = Owner.CreateDiagnosticPropertyProjection<ulong>(Instance, goodResponsesProperty);
            _goodResponses.UpdateValue(0ul);

            var lastGoodResponseProperty = Instance.GetPropertyInfo(x => x.LastGoodResponseUtcTime);
            _lastGoodResponseTime = Owner.CreateDiagnosticPropertyProjection<DateTime>(Instance, lastGoodResponseProperty);
            _lastGoodResponseTime.UpdateValue(default(DateTime));

            var badResponsesProperty = Instance.GetPropertyInfo(x => x.BadResponses);
            _badResponses = Owner.CreateDiagnosticPropertyProjection<ulong>(Instance, badResponsesProperty);
            _badResponses.UpdateValue(0ul);

            var lastBadResponseProperty = Instance.GetPropertyInfo(x => x.LastBadResponseUtcTime);
            _lastBadResponseTime = Owner.CreateDiagnosticPropertyProjection<DateTime>(Instance, lastBadResponseProperty);
            _lastBadResponseTime.UpdateValue(default(DateTime));

            var communicationEstablishedInfo = Instance.GetPropertyInfo(x => x.CommunicationEstablished);
            _communicationEstablished = Owner.CreateDiagnosticPropertyProjection<bool>(Instance, communicationEstablishedInfo);
            _communicationEstablished.UpdateValue(false);

            var communicationLostInfo = Instance.GetPropertyInfo(x => x.CommunicationLost);
            _communicationLost = Owner.CreateDiagnosticPropertyProjection<bool>(Instance, communicationLostInfo);
            // The lost projection is seeded true, so a new device reports no communication until
            // SetCommunicationState(true) is called.
            _communicationLost.UpdateValue(true);

            var maxPollingDurationInfo = Instance.GetPropertyInfo(x => x.MaxPollingDuration);
            MaxPollingDurationRSP = Owner.CreateDiagnosticPropertyProjection<long>(Instance, maxPollingDurationInfo);
            MaxPollingDurationRSP.UpdateValue(0L);

            var maxScanDurationInfo = Instance.GetPropertyInfo(x => x.MaxScanDuration);
            MaxScanDuration = Owner.CreateDiagnosticPropertyProjection<long>(Instance, maxScanDurationInfo);
            MaxScanDuration.UpdateValue(0L);

            var demoExpiredInfo = Instance.GetPropertyInfo(x => x.DemoIsExpired);
            DemoIsExpired = Owner.CreateDiagnosticPropertyProjection<bool>(Instance, demoExpiredInfo);
            DemoIsExpired.UpdateValue(false);
        }

        #endregion

        #region IMonPropertyProducer implementation

        /// <summary>
        /// Adds the projections in a fixed order; overrides can add more for extra TInfo fields.
        /// </summary>
        public virtual void FillProperties(MonRuntimeObjectPropertyCollection collection)
        {
            collection.Add(_goodResponses);
            collection.Add(_lastGoodResponseTime);

            collection.Add(_badResponses);
            collection.Add(_lastBadResponseTime);

            collection.Add(MaxPollingDurationRSP);

            collection.Add(_communicationEstablished);
            collection.Add(_communicationLost);

            collection.Add(DemoIsExpired);
        }

        /// <summary>
        /// Leaves the collection unchanged.
        /// </summary>
        public void FixPropertyCollection(MonRuntimeObjectPropertyCollection collection)
        {
        }

        #endregion

        #region Public methods

        public void UpdateGoodResponses()
        {
            // Incrementing Instance first means the projection receives the new count: 4 becomes
            // 5, and 5 is published.
            ++Instance.GoodResponses;
            _goodResponses.UpdateValue(Instance.GoodResponses);

            // The timestamp is UTC, taken at the moment of the update.
            Instance.LastGoodResponseUtcTime = DateTime.UtcNow;
            _lastGoodResponseTime.UpdateValue(Instance.LastGoodResponseUtcTime);
        }

        public void UpdateBadResponses()
        {
            ++Instance.BadResponses;
            _badResponses.UpdateValue(Instance.BadResponses);

            Instance.LastBadResponseUtcTime = DateTime.UtcNow;
            _lastBadResponseTime.UpdateValue(Instance.LastBadResponseUtcTime);
        }

        public void SetCommunicationState(bool state)
        {
            // When the owner is not the channel, an established link is also reported to the
            // channel's diagnostic service; a false state is not passed on to the channel.
            if (state && !Owner.IsChannel)
            {
                Owner.Gcs.ChannelService.Owner.DiagnosticService.SetCommunicationState(true);
            }

            // Repeated calls with the same state change nothing locally: a call with true followed
            // by another true raises the event once, and the flags are rewritten only on a change.
            if (Instance.CommunicationEstablished != state)
            {
                Instance.CommunicationEstablished = state;
                _communicationEstablished.UpdateValue(Instance.CommunicationEstablished);

                // After a change, Lost is always the inverse of Established.
                Instance.CommunicationLost = !Instance.CommunicationEstablished;
                _communicationLost.UpdateValue(Instance.CommunicationLost);

                CommunicationStateChanged?.Invoke(this, new MonCommunicationStateChangedEventArgs(state));
            }
        }

        public MonDiagnosticInfo GetDiagnosticInfo()
        {
            // Returns the live Instance rather than a snapshot, so later updates show through the
            // returned object.
            return Instance;
        }

        #endregion

        #region Public events

        public event EventHandler<MonCommunicationStateChangedEventArgs> CommunicationStateChanged;

        #endregion

        #region Public Properties

        protected TInfo Instance { get; }

        /// <summary>
        /// These three projections are public, so code outside the service can publish duration and
        /// demo-expiry values through UpdateValue.
        /// </summary>
        public MonRuntimeStatisticProperty<long> MaxScanDuration { get; }

        public MonRuntimeStatisticProperty<bool> DemoIsExpired { get; }

        public MonRuntimeStatisticProperty<long> MaxPollingDurationRSP { get; }

        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// These are the backing projections for the counters and flags; each is readonly and bound
        /// to Instance in the constructor.
        /// </summary>
        private readonly MonRuntimeStatisticProperty<bool> _communicationEstablished;

        private readonly MonRuntimeStatisticProperty<bool> _communicationLost;

        private readonly MonRuntimeStatisticProperty<ulong> _goodResponses;

        private readonly MonRuntimeStatisticProperty<ulong> _badResponses;

        private readonly MonRuntimeStatisticProperty<DateTime> _lastGoodResponseTime;

        private readonly MonRuntimeStatisticProperty<DateTime> _lastBadResponseTime;

        #endregion Private Fields
    }
}
