/*
 * Converts an exception into a communication error depending on the connector kind. Only Influx2X
 * is handled: an HttpRequestException is rethrown inside MonCommunicationException, keeping its
 * message and using the original as the inner exception. For any other kind or exception the
 * method returns, and the caller keeps the original.
 */
using System.Net.Http;
using System.Net.Sockets;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public static class MonConnectorRuntimeExtension
    {
        public static void PollReadWriteErrorInterceptor(this MonConnectorType connectorType, System.Exception exception)
        {
            switch (connectorType)
            {
                case MonConnectorType.Influx2X:
                    // For InfluxDB the HTTP exception itself is checked, not its inner exception.
                    if (exception is HttpRequestException)
                    {
                        throw new MonCommunicationException(exception.Message, exception, true);
                    }

                    break;
            }
        }
    }
}
