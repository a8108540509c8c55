// Plain in-process stand-in for the OPC UA stack: the settings of a connection to an endpoint.
namespace Opc.Ua
{
    public class EndpointConfiguration
    {
        /// <summary>Milliseconds each service call may take.</summary>
        public int OperationTimeout { get; set; } = 120000;

        public static EndpointConfiguration Create() => new EndpointConfiguration();

        public static EndpointConfiguration Create(ApplicationConfiguration applicationConfiguration)
        {
            var configuration = new EndpointConfiguration();

            if (applicationConfiguration?.TransportQuotas != null)
            {
                configuration.OperationTimeout = applicationConfiguration.TransportQuotas.OperationTimeout;
            }

            return configuration;
        }
    }
}
