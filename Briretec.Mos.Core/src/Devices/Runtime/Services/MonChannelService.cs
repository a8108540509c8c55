using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Base implementation of device access.
    /// </summary>
    /// <typeparam name="TDriver">Type of the driver.</typeparam>
    /// <typeparam name="TDevice">Type of the channel's prototype.</typeparam>
    public abstract class MonChannelService<TDriver, TDevice> : MonCycleService<TDevice>, IMonChannelService<TDriver>
        where TDriver : IMonDeviceDriver
        where TDevice : IMonPrimaryDevicePrototype
    {
        // The value is true in case this is not the first attempt to connect
        private bool _notFirstAttemptToConnect;

        // Prototype which is used to build the driver
        private TDevice _driverPrototype;

        // Built driver.
        private TDriver _currentDriver;

        protected MonChannelService([NotNull] IMonRuntimeDevice<TDevice> owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Invokes when device configuration is changed.
        /// </summary>
        public event EventHandler<MonCommunicationParametersChangedArgs> CommunicationParametersChanged;

        /// <summary>
        /// Invokes after device connection has been established.
        /// </summary>
        public event EventHandler<MonConnectionArgs> Connected;

        /// <summary>
        /// Invokes after device has been reconnected.
        /// </summary>
        public event EventHandler<EventArgs> Reconnected;

        /// <summary>
        /// Invokes after device connection has been closed.
        /// </summary>
        public event EventHandler<EventArgs> Disconnected;

        /// <summary>
        /// Invokes before clearing unsolicited buffer.
        /// </summary>
        public event EventHandler<EventArgs> BeforeUnsolicitedBufferClear;

        /// <summary>
        /// Creates a driver according to the driver prototype and establishes a connection to the device.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Built driver.</returns>
        public async Task<IMonDeviceDriver> ConnectAsync(CancellationToken cancellationToken)
        {
            // Any failure still marks the first attempt as used, so the next successful connect is
            // treated as a reconnection.
            try
            {
                // Check connection state. Reconnect to fresh the communication settings.
                if (IsConnected)
                {
                    // An open connection is closed purposely first, so the new driver is built
                    // from the current cycle settings.
                    await DisconnectAsync(true, CancellationToken.None).ConfigureAwait(false);
                }

                // Building driver.
                var driver = await ConnectAsyncImpl(cancellationToken).ConfigureAwait(false);
                // A null driver is turned into a communication exception so callers see one
                // failure type.
                if (driver == null)
                {
                    throw new MonCommunicationException(Resources.Error_MonDeviceBase_CantCreateDriver, null, true);
                }

                // Records which prototype the driver was built from;
                // ThrowOrValidateChannelSettings compares it by reference to the cycle prototype.
                _driverPrototype = CyclePrototype;
                _currentDriver = driver;

                // change device state
                SetCommunicationStateAfterConnect(_driverPrototype);

                // change values states for non-first connection
                if (ShouldBeUncertainAfterConnection && _notFirstAttemptToConnect)
                {
                    // After a reconnection, every active obtain service marks its values with the
                    // unsolicited initial status, because values from the lost session may be
                    // stale.
                    Owner.TraversalActive<IMonObtainServiceBase>(
                        s =>
                        {
                            s.ChangeStates(MonMosUtils.UnsolicitedInitialStatus, null, MonUpdateStatusLevel.IgnorePolling);
                        },
                        MonTreeTraversalOrder.PreOrder);
                }

                // Set only after the state change above, so the very first connection never marks
                // values as uncertain.
                _notFirstAttemptToConnect = true;

                Connected?.Invoke(this, new MonConnectionArgs(_driverPrototype));
                return driver;
            }
            catch
            {
                _notFirstAttemptToConnect = true;
                throw;
            }
        }

        /// <summary>
        /// Throws exception if some properties of device configuration changed.
        /// </summary>
        protected virtual void ThrowOrValidateChannelSettingsCore(TDevice driverPrototype)
        {
        }

        /// <summary>
        /// Throw the exception on several conditions.
        /// The method is used to determine the need to recreate driver if some settings of the current
        /// device were changed without reconnecting.
        /// </summary>
        public void ThrowOrValidateChannelSettings()
        {
            // Nothing to check when no driver exists or the driver was built from the current
            // cycle prototype.
            if (_currentDriver == null || ReferenceEquals(_driverPrototype, CyclePrototype))
            {
                return;
            }

            try
            {
                ThrowOrValidateChannelSettingsCore(_driverPrototype);
            }
            catch (Exception ex)
            {
                // Only communication exceptions raise CommunicationParametersChanged; every
                // exception is rethrown either way.
                if (ex is MonCommunicationException)
                {
                    var args = new MonCommunicationParametersChangedArgs(_driverPrototype);
                    CommunicationParametersChanged?.Invoke(this, args);
                }

                throw;
            }
        }

        /// <summary>
        /// Reconnects to the device.
        /// </summary>
        public void Reconnect(CancellationToken cancellationToken)
        {
            // Reconnected is not raised if ReconnectImpl throws.
            ReconnectImpl(cancellationToken);
            Reconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Closes the connection to the device.
        /// </summary>
        public async Task DisconnectAsync(bool purposely, CancellationToken cancellationToken)
        {
            // Calling this with no driver is a no-op, so it is safe to call twice and raises no
            // Disconnected.
            if (!IsConnected)
            {
                return;
            }

            try
            {
                // Services fall back to the bad communication status before the link is closed.
                Owner.Iterate<IMonDeviceServiceBase>(s => { s.Restore(Owner.DefaultBadCommStatus); });
                await DisconnectAsyncImpl(purposely, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Close failures are only logged; the driver is dropped in any case, so the
                // service always ends up disconnected.
                Owner.Log($"Failed to close connection, Error = {ex.Message}", MonLogEventType.Debug);
            }
            finally
            {
                // Cleared in finally, so IsConnected becomes false even when closing failed.
                _currentDriver = default;
                Disconnected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Brackets a driver analysis: BeginAnalyze on construction, EndAnalyze and then
        /// BeforeUnsolicitedBufferClear on Dispose.
        /// </summary>
        private class MonAnalyzeUnsolicitedBufferObject : IDisposable
        {
            private readonly MonChannelService<TDriver, TDevice> _channelService;

            public MonAnalyzeUnsolicitedBufferObject(MonChannelService<TDriver, TDevice> channelService)
            {
                if (channelService == null)
                {
                    throw new ArgumentNullException(nameof(channelService));
                }

                _channelService = channelService;
                _channelService.CurrentDriver().BeginAnalyze();
            }

            public void Dispose()
            {
                _channelService.CurrentDriver().EndAnalyze();
                _channelService.BeforeUnsolicitedBufferClear?.Invoke(_channelService, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Used to analyze unsolicited messages.
        /// </summary>
        /// <returns>Unsolicited buffer analyzer.</returns>
        public IDisposable BeginAnalyzeUnsolicitedBuffer()
        {
            // Returns null when not connected, so callers must use null-safe disposal such as
            // using.
            return _currentDriver == null ? null : new MonAnalyzeUnsolicitedBufferObject(this);
        }

        /// <summary>
        /// Returns current driver.
        /// </summary>
        /// <returns>Driver.</returns>
        public TDriver CurrentDriver()
        {
            return _currentDriver;
        }

        /// <summary>
        /// Connection state is only whether a driver is held; no link check is made.
        /// </summary>
        public bool IsConnected => _currentDriver != null;

        public TDevice DriverPrototype => _driverPrototype;

        IMonRuntimeDeviceBase IMonChannelServiceBase.Owner => Owner;

        /// <summary>
        /// Builds the driver and establish connection device.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Built driver.</returns>
        protected abstract Task<TDriver> ConnectAsyncImpl(CancellationToken cancellationToken);

        protected abstract bool ShouldBeUncertainAfterConnection { get; }

        protected abstract void SetCommunicationStateAfterConnect(TDevice channel);

        protected abstract void ReconnectImpl(CancellationToken cancellationToken);

        protected abstract Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken);
    }
}
