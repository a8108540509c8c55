/*
 * Connection settings for one SNMP polling target, together with the connector that requests are
 * sent through; the values are fixed at construction.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Devices.Runtime.Socket;
using System;

namespace Briretec.Mos.Devices.Runtime.Snmp
{
    public class MonSnmpRequestBundle : MonDriverBundle<MonScanBufferItem>
    {
        public MonSnmpRequestBundle(string host, int port, string community, [NotNull]MonUpdConnector connector)
        {
            Host = host;
            Port = port;
            Community = community;
            // Only the connector is checked. Host, port and community are stored as given,
            // including a null host or community.
            Connector = connector ?? throw new ArgumentNullException(nameof(connector));
        }
        public string Host { get; private set; }
        public int Port { get; private set; }
        public string Community { get; private set; }
        public MonUpdConnector Connector { get; }
    }
}
