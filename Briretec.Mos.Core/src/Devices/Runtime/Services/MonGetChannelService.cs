/*
 * Gives a device access to the channel it runs under during a cycle. BeginCycleCore captures the
 * channel and its current prototype, and the public members read those two fields under
 * Synchronizer; before the first cycle both fields are null.
 */
using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonGetChannelService : MonCycleService<IMonDevicePrototype>
    {
        #region Ctors

        public MonGetChannelService([NotNull] IMonRuntimeDevice<IMonDevicePrototype> owner) : base(owner)
        {
        }

        #endregion

        #region MonCycleService<IMonDevicePrototype> overridables

        protected override void BeginCycleCore([NotNull] IMonRuntimePrimaryDevice channel)
        {
            base.BeginCycleCore(channel);

            // The base hook runs before this check, so a null channel still reaches the base
            // before the exception is thrown.
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            _channel = channel;
            // The prototype is captured at cycle start, so ChannelEnabled reflects this capture
            // until the next BeginCycleCore.
            _channel.GetState(MonRuntimeStateType.Current, out IMonPrimaryDevicePrototype channelProto);
            _channelPrototype = channelProto;
        }

        #endregion MonCycleService<IMonDevicePrototype> overridables

        #region Public Methods

        public bool IsChannel<T>() where T : IMonRuntimePrimaryDevice
        {
            lock (Synchronizer)
            {
                // Returns false while no channel has been captured, because a null reference is
                // not T.
                return _channel is T;
            }
        }

        public T ChannelPrototype<T>() where T : IMonPrimaryDevicePrototype
        {
            lock (Synchronizer)
            {
                // This is a direct cast, so a prototype of another type throws
                // InvalidCastException.
                return (T)_channelPrototype;
            }
        }

        public IMonChannelService<T> GetChannelService<T>() where T : IMonDeviceDriver
        {
            lock (Synchronizer)
            {
                // The service is resolved from the channel on each call rather than cached.
                return _channel.GetService<IMonChannelService<T>>();
            }
        }

        #endregion Public Methods

        #region Public Properties

        public bool ChannelEnabled
        {
            get
            {
                lock (Synchronizer)
                {
                    return _channelPrototype.Enabled;
                }
            }
        }

        public IMonChannelServiceBase ChannelService
        {
            get
            {
                lock (Synchronizer)
                {
                    return _channel.GetService<IMonChannelServiceBase>();
                }
            }
        }

        #endregion Public Properties

        #region Private Fields

        private IMonRuntimePrimaryDevice _channel;

        private IMonPrimaryDevicePrototype _channelPrototype;

        #endregion
    }
}
