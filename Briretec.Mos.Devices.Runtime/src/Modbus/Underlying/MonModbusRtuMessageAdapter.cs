/*
 * Reads and writes Modbus RTU frames over a connector. TakeAsync reads a fixed 7-byte start of a
 * request and uses the function code in byte 1 to pick a function service from the factory. That
 * service says how many more bytes the request needs, and those bytes are then read. The CRC is
 * checked over the whole frame before it is wrapped as an incoming message. PutAsync first flushes
 * pending received bytes, then sends the message frame with its CRC appended.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Errors;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Extensions;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.IO;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Utility;
using Briretec.Mos.Devices.Runtime.Properties;
using Briretec.Mos.Devices.Runtime.Socket;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusRtuMessageAdapter : MonModbusMessageAdapter
    {
        private readonly ModbusFactory _factory;

        private readonly IMonConnector _connector;

        /// <summary>
        /// Modbus RTU request, will start by 6 bytes (ignoring the byte 0)
        /// See https://www.modbustools.com/modbus.html#request
        /// </summary>
        public const int REQUEST_START_SIZE = 7;

        public MonModbusRtuMessageAdapter([NotNull] ModbusFactory factory, [NotNull] IMonConnector connector)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
            _connector = connector ?? throw new ArgumentNullException(nameof(connector));
        }

        public override async Task<MonModbusMessageRecvResult> TakeAsync(bool waitFirstByte, CancellationToken cancellationToken)
        {
            var start = new byte[REQUEST_START_SIZE];
            // When this receive reports false, no message is built and the method returns an
            // unsuccessful result with a null message instead of throwing.
            var recvd = await _connector.ReceiveAsync(true, start, 0, start.Length, cancellationToken).ConfigureAwait(false);
            if (recvd)
            {
                var functionCode = start[1];

                var service = _factory.GetFunctionServiceOrThrow(functionCode);
                // The service computes the remaining length from the 7 bytes already read, so the
                // total frame length depends on the function code in start[1].
                var remaining = service.GetRtuRequestBytesToRead(start);

                var end = new byte[remaining];
                await _connector.ReceiveAsync(false, end, 0, remaining, cancellationToken).ConfigureAwait(false);

                // The full frame is rebuilt so the CRC check covers every byte, with the slave id
                // at index 0 and the CRC at the end.
                var message = start.Concat(end).ToArray();
                var slaveId = message[0];

                var crcMatches = message.DoesCrcMatch();
                // A corrupted frame surfaces as a MonBadChecksumException, not as an unsuccessful
                // result, so callers must catch it.
                if (!crcMatches)
                {
                    throw new MonBadChecksumException(Resources.Error_MonModbusRtuMessageAdapter_Actual_checksum_does_not_match_the_calculated_checksum);
                }
                // The transaction id is 0 because RTU frames carry none, unlike the MBAP header
                // read by the TCP adapter.
                var res = new MonModbusIncomingMessage(functionCode, slaveId, message, 0);
                return new MonModbusMessageRecvResult(true, res);
            }

            return new MonModbusMessageRecvResult(false, null);
        }

        public override async Task PutAsync(IModbusMessage message, CancellationToken cancellationToken)
        {
            // Stale received bytes are discarded before sending, so the next TakeAsync starts on a
            // fresh frame instead of leftovers from earlier traffic.
            _connector.SilentFlushRecvBuffer();

            var msgFrame = message.MessageFrame;
            var crc = ModbusUtility.CalculateCrc(msgFrame);


            // The buffer is sized for the frame plus CRC. The CRC must follow the frame because
            // the receiver checks the trailing bytes.
            using var ms = new MemoryStream(msgFrame.Length + crc.Length);
            ms.Write(msgFrame, 0, msgFrame.Length);
            ms.Write(crc, 0, crc.Length);

            var trans = ms.ToArray();
            await _connector.SendAsync(trans, trans.Length, cancellationToken).ConfigureAwait(false);
        }

        public override IMonConnector Connector => _connector;
    }
}
