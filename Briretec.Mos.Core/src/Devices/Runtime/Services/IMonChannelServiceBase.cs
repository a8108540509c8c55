/*
 * Channel service contract: it connects asynchronously to yield a driver, reconnects, disconnects
 * with a purposely flag, reports IsConnected, validates settings, and opens unsolicited-buffer
 * analysis as a disposable scope.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonChannelServiceBase
    {
        /// <summary>
        /// Connected carries MonConnectionArgs, while Reconnected, Disconnected and
        /// BeforeUnsolicitedBufferClear carry plain EventArgs.
        /// </summary>
        event EventHandler<MonCommunicationParametersChangedArgs> CommunicationParametersChanged;

        event EventHandler<MonConnectionArgs> Connected;

        event EventHandler<EventArgs> Reconnected;

        event EventHandler<EventArgs> Disconnected;

        event EventHandler<EventArgs> BeforeUnsolicitedBufferClear;

        void ThrowOrValidateChannelSettings();
        
        void Reconnect(CancellationToken cancellationToken);

        IDisposable BeginAnalyzeUnsolicitedBuffer();

        [NotNull]
        Task<IMonDeviceDriver> ConnectAsync(CancellationToken cancellationToken);

        Task DisconnectAsync(bool purposely, CancellationToken cancellationToken);

        bool IsConnected { get; }
        
        IMonRuntimeDeviceBase Owner { get; }
    }
}
