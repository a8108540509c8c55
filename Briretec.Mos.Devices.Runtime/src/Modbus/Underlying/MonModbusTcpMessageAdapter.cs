/*
 * Frames Modbus TCP messages. TakeAsync reads the 6-byte MBAP header and takes the transaction id
 * from bytes 0–1 and the length from bytes 4–5. It rejects lengths under 3, then reads that many
 * bytes, which hold the unit id, the function code and the data. No checksum is checked, since TCP
 * frames carry none. PutAsync sends the header built by ModbusIpTransport followed by the
 * message's protocol data unit.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Errors;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.IO;
using Briretec.Mos.Devices.Runtime.Socket;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    /// <summary>
    /// https://stackoverflow.com/questions/25457287/modbus-protocol-on-tcp-ip
    /// Based on https://github.com/repos/NModbus2 => NModbusIpTransport, ModbusUdpTransport, SlaveModbusUdpTransport
    /// </summary>
    public class MonModbusTcpMessageAdapter : MonModbusMessageAdapter
    {
        private readonly MonTcpConnector _connector;

        /// <summary>
        /// https://en.wikipedia.org/wiki/Modbus#TCP_and_UDP_Modbus
        /// </summary>
        public const int MBAP_HEADER_SIZE = 6;

        /// <summary>
        /// https://en.wikipedia.org/wiki/Modbus#TCP_and_UDP_Modbus
        /// </summary>
        public const int MBAP_HEADER_TRANSACTION_ID_START_INDEX = 0;

        /// <summary>
        /// https://en.wikipedia.org/wiki/Modbus#TCP_and_UDP_Modbus
        /// </summary>
        public const int MBAP_HEADER_FRAME_LENGTH_START_INDEX = 4;

        public MonModbusTcpMessageAdapter([NotNull] MonTcpConnector connector)
        {
            _connector = connector ?? throw new ArgumentNullException(nameof(connector));
        }

        public override async Task<MonModbusMessageRecvResult> TakeAsync(bool waitFirstByte, CancellationToken cancellationToken)
        {
            // Read Modbus TCP header
            // https://en.wikipedia.org/wiki/Modbus#TCP_and_UDP_Modbus
            // https://www.ecograde.eu/the-modbus-tcp-protocol-exploring-packets/
            var mbapHeader = new byte[MBAP_HEADER_SIZE];

            // When the header read reports false, the method returns an unsuccessful result with a
            // null message instead of throwing.
            var hasResponse = await _connector.ReceiveAsync(true, mbapHeader, 0, mbapHeader.Length, cancellationToken).ConfigureAwait(false);
            if (hasResponse)
            {
                // Header fields are big-endian. If bytes 4–5 are 00 06, BitConverter gives 0x0600
                // on a little-endian host and NetworkToHostOrder swaps it to 6. The ushort cast
                // keeps values above 32767 intact.
                var transactionId = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(mbapHeader, MBAP_HEADER_TRANSACTION_ID_START_INDEX));
                var frameSize = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(mbapHeader, MBAP_HEADER_FRAME_LENGTH_START_INDEX));
                // The minimum of 3 guarantees that message[0] and message[1] exist, plus at least
                // one byte after the function code.
                if (frameSize < 3)
                {
                    throw new MonUnexpectedMessageException($"Frame must have a length of at least {3} bytes.");
                }

                var message = new byte[frameSize];
                // The returned success flag is ignored here. The buffer is read as if fully
                // filled.
                await _connector.ReceiveAsync(false, message, 0, frameSize, cancellationToken).ConfigureAwait(false);
                var slaveId = message[0];

                // The unit id is used as the slave id and message[1] as the function code, and the
                // transaction id is kept with the message.
                var tmp = new MonModbusIncomingMessage(message[1], slaveId, message, transactionId);
                return new MonModbusMessageRecvResult(true, tmp);
            }

            return new MonModbusMessageRecvResult(false, null);
        }

        public override async Task PutAsync(IModbusMessage message, CancellationToken cancellationToken)
        {
            var mbapHeader = ModbusIpTransport.GetMbapHeader(message);
            var pdu = message.ProtocolDataUnit;

            using var ms = new MemoryStream(mbapHeader.Length + pdu.Length);
            ms.Write(mbapHeader, 0, mbapHeader.Length);
            ms.Write(pdu, 0, pdu.Length);

            // ms.Length equals the header length plus the PDU length written above.
            await _connector.SendAsync(ms.ToArray(), (int)ms.Length, cancellationToken).ConfigureAwait(false);
        }

        public override IMonConnector Connector => _connector;
    }
}
