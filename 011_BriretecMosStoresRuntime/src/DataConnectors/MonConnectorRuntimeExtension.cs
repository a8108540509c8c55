using System.Net.Http;
using System.Net.Sockets;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public static class MonConnectorRuntimeExtension
    {
        /// <summary>
        /// This either throws MonCommunicationException or returns normally, leaving the caller to
        /// handle the original exception.
        /// </summary>
        public static void PollReadWriteErrorInterceptor(this MonConnectorType connectorType, System.Exception exception)
        {
            switch (connectorType)
            {
                case MonConnectorType.ModbusTCP:
                    // For Modbus TCP only a SocketException wrapped as the inner exception counts
                    // as a network failure; a bare SocketException falls through.
                    if (exception.InnerException is SocketException)
                    {
                        throw new MonCommunicationException(exception.Message, exception, true);
                    }

                    break;
                case MonConnectorType.Influx1X:
                case MonConnectorType.Influx2X:
                    // For both Influx versions the HTTP exception itself is checked, not its inner
                    // exception.
                    if (exception is HttpRequestException)
                    {
                        throw new MonCommunicationException(exception.Message, exception, true);
                    }

                    break;
            }
        }
    }
}
