/*
 * Acts as an RTU variant of the TCP client adapter that reuses its write path but first flushes
 * the connector's receive buffer. Bytes left from earlier exchanges are therefore dropped before a
 * new request is sent and its reply read.
 */
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Devices.Runtime.Modbus.Underlying;
using Briretec.Mos.Devices.Runtime.Socket;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying.NModbus2
{
    /// <summary>
    /// https://modbustcp.sourceforge.net/index.html
    /// https://raw.githubusercontent.com/EasyModbusTCP/EasyModbusTCP/master/EasyModbusTCP/EasyModbus/ModbusClient.cs
    /// </summary>
    public sealed class MonNModbusRtuAdapter : MonNModbusTcpClientAdapter
    {
        public MonNModbusRtuAdapter([NotNull] IMonConnector connector) : base(connector)
        {
        }

        public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            Connector.SilentFlushRecvBuffer();
            await base.WriteAsync(buffer, offset, count, cancellationToken).ConfigureAwait(false);
        }
    }
}
