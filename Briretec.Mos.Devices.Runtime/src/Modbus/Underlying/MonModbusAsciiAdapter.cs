/*
 * Implements Modbus ASCII framing over a connector. Receiving reads a frame delimited by ':' and
 * CRLF, converts its hex text to bytes, checks the trailing LRC and wraps the result as an
 * incoming message. Sending first discards stale input, then hex-encodes the frame, appends its
 * LRC in hex and surrounds it with the same delimiters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Errors;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Utility;
using Briretec.Mos.Devices.Runtime.Properties;
using Briretec.Mos.Devices.Runtime.Socket;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusAsciiAdapter : MonModbusMessageAdapter
    {
        #region fields

        private readonly IMonConnector _connector;

        public const string MODBUS_ASCII_START = ":";
        public const string MODBUS_ASCII_END = "\r\n";

        public static readonly byte[] StartBytes;
        public static readonly byte[] EndBytes;
        /// <summary>
        /// Size limit handed to the connector for one received frame.
        /// </summary>
        public const int MAX_MESSAGE_SIZE = 1024;

        #endregion

        #region constructor/destructor

        static MonModbusAsciiAdapter()
        {
            StartBytes = Encoding.ASCII.GetBytes(MODBUS_ASCII_START);
            EndBytes = Encoding.ASCII.GetBytes(MODBUS_ASCII_END);
        }

        public MonModbusAsciiAdapter([NotNull] IMonConnector connector)
        {
            _connector = connector ?? throw new ArgumentNullException(nameof(connector));
        }

        #endregion

        #region MonModbusMessageAdapter implementation

        public override async Task<MonModbusMessageRecvResult> TakeAsync(bool waitFirstByte, CancellationToken cancellationToken)
        {
            var buffer = new List<byte>();
            
            // The connector is given StartBytes and EndBytes as frame bounds and MAX_MESSAGE_SIZE
            // as limit; a false result means no frame and produces an incomplete result.
            if (await _connector.ReceiveAsync(true, StartBytes, EndBytes, buffer, MAX_MESSAGE_SIZE, cancellationToken).ConfigureAwait(false))
            {
                buffer.RemoveAt(0); // remove MODBUS_ASCII_START
                buffer.RemoveRange(buffer.Count - EndBytes.Length, EndBytes.Length); // remove MODBUS_ASCII_END
                
                // Each pair of hex characters becomes one byte, so 20 hex characters between the
                // delimiters give 10 bytes.
                var response = ModbusUtility.HexToBytes(Encoding.ASCII.GetString(buffer.ToArray()));

                // Three bytes is the least that can hold slave id, function code and LRC.
                if (response.Length < 3)
                    throw new MonUnexpectedMessageException($"Frame must have a length of at least {3} bytes.");

                var functionCode = response[1];
                var slaveId = response[0];

                // The LRC covers every byte except the last, which is the received LRC itself;
                // that byte stays in the message data.
                var lrc = ModbusUtility.CalculateLrc(response.Take(response.Length - 1).ToArray());
                if (lrc != response[response.Length - 1])
                    throw new MonBadChecksumException(Resources.Error_MonModbusRtuMessageAdapter_Actual_checksum_does_not_match_the_calculated_checksum);

                // ASCII frames carry no transaction id, so 0 is used.
                var message = new MonModbusIncomingMessage(functionCode, slaveId, response, 0);
                return new MonModbusMessageRecvResult(true, message);
            }

            return new MonModbusMessageRecvResult(false, null);
        }

        public override async Task PutAsync(IModbusMessage message, CancellationToken cancellationToken)
        {
            // Unread bytes are discarded before sending so stale input is not taken as part of the
            // next frame.
            _connector.SilentFlushRecvBuffer();

            var messageFrame = message.MessageFrame;
            var data = ModbusUtility.GetAsciiBytes(messageFrame);
            // The LRC is computed over the binary frame, not its hex text, and is then hex-encoded
            // like the data.
            var lrc = ModbusUtility.CalculateLrc(messageFrame);
            var lrcBytes = ModbusUtility.GetAsciiBytes(new[] {lrc});

            var outputStream = new MemoryStream(StartBytes.Length + data.Length + lrcBytes.Length + EndBytes.Length);
            
            outputStream.Write(StartBytes);
            outputStream.Write(data, 0, data.Length);
            outputStream.Write(lrcBytes, 0, lrcBytes.Length);
            outputStream.Write(EndBytes, 0, EndBytes.Length);
            
            var frame = outputStream.ToArray();
            
            await _connector.SendAsync(frame, frame.Length, cancellationToken).ConfigureAwait(false);
        }

        public override IMonConnector Connector => _connector;

        #endregion
    }
}
