using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Stores.Influx;

namespace Briretec.Mos.Stores.Runtime.Influx.Services
{
    /// <summary>
    /// The connection of an InfluxDB connector: connecting asks the server for its databases, so a
    /// server that does not answer or refuses the credentials fails the connection.
    /// </summary>
    public class MonInfluxChannelService : MonChannelService<MonInfluxConnectorBundle, MonInfluxConnectorPrototype>
    {
        public MonInfluxChannelService([NotNull] IMonRuntimeDevice<MonInfluxConnectorPrototype> owner) : base(owner)
        {
        }

        protected override async Task<MonInfluxConnectorBundle> ConnectAsyncImpl(CancellationToken cancellationToken)
        {
            var driver = Owner.GetService<MonInfluxClientService>().Get(CyclePrototype);
            await driver.ExecuteQueryAsync(cancellationToken, new StringBuilder("SHOW DATABASES")).ConfigureAwait(false);
            return new MonInfluxConnectorBundle();
        }

        protected override bool ShouldBeUncertainAfterConnection => false;

        protected override void SetCommunicationStateAfterConnect(MonInfluxConnectorPrototype channel)
        {
            Owner.DiagnosticService.SetCommunicationState(true);
        }

        protected override void ThrowOrValidateChannelSettingsCore(MonInfluxConnectorPrototype driverPrototype)
        {
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);

            // Another server or other credentials need a new connection.
            if (driverPrototype.Host != CyclePrototype.Host || driverPrototype.Port != CyclePrototype.Port ||
                driverPrototype.UseSsl != CyclePrototype.UseSsl || driverPrototype.UseCredentials != CyclePrototype.UseCredentials ||
                driverPrototype.Username != CyclePrototype.Username || driverPrototype.Password != CyclePrototype.Password ||
                driverPrototype.Database != CyclePrototype.Database)
            {
                throw new MonCommunicationException(false) { IsIntent = true };
            }
        }

        protected override void ReconnectImpl(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// HTTP keeps no session, so there is nothing to close.
        /// </summary>
        protected override Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
