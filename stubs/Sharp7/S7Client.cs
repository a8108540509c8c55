// Small working replacement for Sharp7 (no registry serves it), written for this project from its
// callers in Briretec.Mos.Devices.Runtime (S7).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Sharp7
{
    /// <summary>
    /// S7 client over ISO-on-TCP (RFC 1006): COTP connection to rack and slot, S7 setup
    /// communication, then read var and write var jobs split to the negotiated PDU size. Every
    /// failed job throws an S7Exception carrying one of the error codes below.
    /// </summary>
    public class S7Client
    {
        private const int ERR_ISO_CONNECT = 0x00010000;
        private const int ERR_ISO_INVALID_PDU = 0x00030000;
        private const int ERR_ISO_INVALID_DATA_SIZE = 0x00040000;
        private const int ERR_CLI_NEGOTIATING_PDU = 0x00100000;
        private const int ERR_CLI_INVALID_PARAMS = 0x00200000;
        private const int ERR_CLI_INVALID_WORD_LEN = 0x00500000;
        private const int ERR_CLI_INVALID_PLC_ANSWER = 0x00800000;
        private const int ERR_CLI_ADDRESS_OUT_OF_RANGE = 0x00900000;
        private const int ERR_CLI_INVALID_TRANSPORT_SIZE = 0x00A00000;
        private const int ERR_CLI_WRITE_DATA_SIZE_MISMATCH = 0x00B00000;
        private const int ERR_CLI_ITEM_NOT_AVAILABLE = 0x00C00000;
        private const int ERR_CLI_ACCESS_DENIED = 0x00D00000;
        private const int ERR_CLI_NOT_CONNECTED = 0x00E00000;

        private const int TPKT_SIZE = 4;
        private const int COTP_DT_SIZE = 3;
        private const int REQUESTED_PDU_LENGTH = 480;

        private readonly IS7Connector _connector;
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private ushort _connectionType = 1;
        private ushort _pduReference;
        private int _pduLength;

        public S7Client(IS7Connector connector)
        {
            _connector = connector ?? throw new ArgumentNullException(nameof(connector));
        }

        /// <summary>
        /// 1 (PG), 2 (OP) or 3 (S7 basic): the high byte of the remote TSAP.
        /// </summary>
        public void SetConnectionType(ushort connectionType)
        {
            _connectionType = connectionType;
        }

        /// <summary>
        /// Opens the ISO connection to the CPU at rack and slot over the connected channel and
        /// negotiates the PDU size. The host is the one the channel was opened to.
        /// </summary>
        public async Task ISOConnectionAsync(string host, int rack, int slot, CancellationToken cancellationToken)
        {
            if (rack < 0 || rack > 7 || slot < 0 || slot > 31)
                throw new S7Exception(ERR_CLI_INVALID_PARAMS);

            await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                var remoteTsap = (_connectionType << 8) + rack * 0x20 + slot;
                var connectRequest = new byte[]
                {
                    0x03, 0x00, 0x00, 0x16,
                    0x11, 0xE0, 0x00, 0x00, 0x00, 0x01, 0x00,
                    0xC0, 0x01, 0x0A,
                    0xC1, 0x02, 0x01, 0x00,
                    0xC2, 0x02, (byte)(remoteTsap >> 8), (byte)remoteTsap
                };
                await _connector.SendAsync(connectRequest, connectRequest.Length, cancellationToken).ConfigureAwait(false);
                var confirm = await ReceiveTpktAsync(cancellationToken).ConfigureAwait(false);
                if (confirm.Length < 2 || confirm[1] != 0xD0)
                    throw new S7Exception(ERR_ISO_CONNECT);

                var setup = S7Request(new byte[] { 0xF0, 0x00, 0x00, 0x01, 0x00, 0x01, REQUESTED_PDU_LENGTH >> 8, REQUESTED_PDU_LENGTH & 0xFF }, Array.Empty<byte>());
                await _connector.SendAsync(setup, setup.Length, cancellationToken).ConfigureAwait(false);
                var answer = await ReceiveS7AnswerAsync(ERR_CLI_NEGOTIATING_PDU, cancellationToken).ConfigureAwait(false);
                if (answer.Parameters.Length < 8 || answer.Parameters[0] != 0xF0)
                    throw new S7Exception(ERR_CLI_NEGOTIATING_PDU);

                var granted = (answer.Parameters[6] << 8) | answer.Parameters[7];
                if (granted < 240)
                    throw new S7Exception(ERR_CLI_NEGOTIATING_PDU);
                _pduLength = granted;
            }
            finally
            {
                _lock.Release();
            }
        }

        public void Disconnect()
        {
            _pduLength = 0;
            _connector.Disconnect();
        }

        /// <summary>
        /// Reads amount bytes (wordLen S7WLByte) from area (DB number dbNumber for the DB area)
        /// starting at byte start into buffer.
        /// </summary>
        public async Task ReadAreaAsync(int area, int dbNumber, int start, int amount, int wordLen, byte[] buffer, CancellationToken cancellationToken)
        {
            var size = CheckJob(amount, wordLen, buffer);
            var chunk = _pduLength - 18;
            await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                for (var offset = 0; offset < size; offset += chunk)
                {
                    var count = Math.Min(chunk, size - offset);
                    var parameters = ItemParameters(0x04, area, dbNumber, start + offset, count);
                    var request = S7Request(parameters, Array.Empty<byte>());
                    await _connector.SendAsync(request, request.Length, cancellationToken).ConfigureAwait(false);
                    var answer = await ReceiveS7AnswerAsync(ERR_CLI_INVALID_PLC_ANSWER, cancellationToken).ConfigureAwait(false);
                    var data = answer.Data;
                    if (data.Length < 1)
                        throw new S7Exception(ERR_CLI_INVALID_PLC_ANSWER);
                    CheckReturnCode(data[0]);
                    if (data.Length < 4)
                        throw new S7Exception(ERR_CLI_INVALID_PLC_ANSWER);

                    var transportSize = data[1];
                    var length = (data[2] << 8) | data[3];
                    if (transportSize == 0x04)
                        length /= 8;
                    else if (transportSize != 0x09)
                        throw new S7Exception(ERR_CLI_INVALID_TRANSPORT_SIZE);

                    if (length != count || data.Length < 4 + count)
                        throw new S7Exception(ERR_ISO_INVALID_DATA_SIZE);
                    Buffer.BlockCopy(data, 4, buffer, offset, count);
                }
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Writes amount bytes (wordLen S7WLByte) from buffer to area (DB number dbNumber for the DB
        /// area) starting at byte start.
        /// </summary>
        public async Task WriteAreaAsync(int area, int dbNumber, int start, int amount, int wordLen, byte[] buffer, CancellationToken cancellationToken)
        {
            var size = CheckJob(amount, wordLen, buffer);
            var chunk = _pduLength - 35;
            await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                for (var offset = 0; offset < size; offset += chunk)
                {
                    var count = Math.Min(chunk, size - offset);
                    var parameters = ItemParameters(0x05, area, dbNumber, start + offset, count);
                    var data = new byte[4 + count];
                    data[0] = 0x00;
                    data[1] = 0x04;
                    data[2] = (byte)((count * 8) >> 8);
                    data[3] = (byte)(count * 8);
                    Buffer.BlockCopy(buffer, offset, data, 4, count);

                    var request = S7Request(parameters, data);
                    await _connector.SendAsync(request, request.Length, cancellationToken).ConfigureAwait(false);
                    var answer = await ReceiveS7AnswerAsync(ERR_CLI_INVALID_PLC_ANSWER, cancellationToken).ConfigureAwait(false);
                    if (answer.Data.Length < 1)
                        throw new S7Exception(ERR_CLI_INVALID_PLC_ANSWER);
                    CheckReturnCode(answer.Data[0]);
                }
            }
            finally
            {
                _lock.Release();
            }
        }

        public static string ErrorText(int error)
        {
            switch (error)
            {
                case 0: return "OK";
                case ERR_ISO_CONNECT: return "ISO : Connection error";
                case ERR_ISO_INVALID_PDU: return "ISO : Invalid PDU received";
                case ERR_ISO_INVALID_DATA_SIZE: return "ISO : Invalid buffer passed to send/receive";
                case ERR_CLI_NEGOTIATING_PDU: return "CLI : Error in PDU negotiation";
                case ERR_CLI_INVALID_PARAMS: return "CLI : Invalid param(s) supplied";
                case ERR_CLI_INVALID_WORD_LEN: return "CLI : Invalid word length";
                case ERR_CLI_INVALID_PLC_ANSWER: return "CLI : Invalid PLC answer";
                case ERR_CLI_ADDRESS_OUT_OF_RANGE: return "CPU : Address out of range";
                case ERR_CLI_INVALID_TRANSPORT_SIZE: return "CPU : Invalid transport size";
                case ERR_CLI_WRITE_DATA_SIZE_MISMATCH: return "CPU : Data size mismatch";
                case ERR_CLI_ITEM_NOT_AVAILABLE: return "CPU : Item not available";
                case ERR_CLI_ACCESS_DENIED: return "CPU : Access denied";
                case ERR_CLI_NOT_CONNECTED: return "CLI : ISO connection not established";
                default: return "CLI : Unknown error (0x" + Convert.ToString(error, 16) + ")";
            }
        }

        private int CheckJob(int amount, int wordLen, byte[] buffer)
        {
            if (_pduLength == 0)
                throw new S7Exception(ERR_CLI_NOT_CONNECTED);

            if (wordLen != S7Consts.S7WLByte)
                throw new S7Exception(ERR_CLI_INVALID_WORD_LEN);

            if (amount < 1 || buffer == null || buffer.Length < amount)
                throw new S7Exception(ERR_CLI_INVALID_PARAMS);
            return amount;
        }

        private static void CheckReturnCode(byte returnCode)
        {
            switch (returnCode)
            {
                case 0xFF:
                    return;
                case 0x05:
                    throw new S7Exception(ERR_CLI_ADDRESS_OUT_OF_RANGE);
                case 0x06:
                    throw new S7Exception(ERR_CLI_INVALID_TRANSPORT_SIZE);
                case 0x07:
                    throw new S7Exception(ERR_CLI_WRITE_DATA_SIZE_MISMATCH);
                case 0x0A:
                    throw new S7Exception(ERR_CLI_ITEM_NOT_AVAILABLE);
                case 0x03:
                    throw new S7Exception(ERR_CLI_ACCESS_DENIED);
                default:
                    throw new S7Exception(ERR_CLI_INVALID_PLC_ANSWER);
            }
        }

        /// <summary>
        /// Function code, one item: S7ANY specifier, transport size byte, count, DB number, area and
        /// the bit address of the start byte.
        /// </summary>
        private static byte[] ItemParameters(byte function, int area, int dbNumber, int start, int count)
        {
            var bitAddress = start * 8;
            return new byte[]
            {
                function, 0x01,
                0x12, 0x0A, 0x10, S7Consts.S7WLByte,
                (byte)(count >> 8), (byte)count,
                (byte)(area == S7Consts.S7AreaDB ? dbNumber >> 8 : 0), (byte)(area == S7Consts.S7AreaDB ? dbNumber : 0),
                (byte)area,
                (byte)(bitAddress >> 16), (byte)(bitAddress >> 8), (byte)bitAddress
            };
        }

        /// <summary>
        /// TPKT, COTP data TPDU and an S7 job header around the parameters and data.
        /// </summary>
        private byte[] S7Request(byte[] parameters, byte[] data)
        {
            _pduReference++;
            var length = TPKT_SIZE + COTP_DT_SIZE + 10 + parameters.Length + data.Length;
            var telegram = new byte[length];
            telegram[0] = 0x03;
            telegram[2] = (byte)(length >> 8);
            telegram[3] = (byte)length;
            telegram[4] = 0x02;
            telegram[5] = 0xF0;
            telegram[6] = 0x80;
            telegram[7] = 0x32;
            telegram[8] = 0x01;
            telegram[11] = (byte)(_pduReference >> 8);
            telegram[12] = (byte)_pduReference;
            telegram[13] = (byte)(parameters.Length >> 8);
            telegram[14] = (byte)parameters.Length;
            telegram[15] = (byte)(data.Length >> 8);
            telegram[16] = (byte)data.Length;
            Buffer.BlockCopy(parameters, 0, telegram, 17, parameters.Length);
            Buffer.BlockCopy(data, 0, telegram, 17 + parameters.Length, data.Length);
            return telegram;
        }

        /// <summary>
        /// Reads one TPKT and returns what follows its header (the COTP TPDU).
        /// </summary>
        private async Task<byte[]> ReceiveTpktAsync(CancellationToken cancellationToken)
        {
            var header = new byte[TPKT_SIZE];
            if (!await _connector.ReceiveAsync(true, header, 0, TPKT_SIZE, cancellationToken).ConfigureAwait(false))
                throw new S7Exception(ERR_ISO_INVALID_PDU);
            var length = (header[2] << 8) | header[3];
            if (header[0] != 0x03 || length < TPKT_SIZE + 2)
                throw new S7Exception(ERR_ISO_INVALID_PDU);

            var body = new byte[length - TPKT_SIZE];
            if (!await _connector.ReceiveAsync(false, body, 0, body.Length, cancellationToken).ConfigureAwait(false))
                throw new S7Exception(ERR_ISO_INVALID_PDU);
            return body;
        }

        /// <summary>
        /// Reads one ack-data answer to the last job and splits it into parameters and data; a
        /// header error class throws failCode.
        /// </summary>
        private async Task<S7Answer> ReceiveS7AnswerAsync(int failCode, CancellationToken cancellationToken)
        {
            var body = await ReceiveTpktAsync(cancellationToken).ConfigureAwait(false);
            if (body.Length < COTP_DT_SIZE + 12 || body[1] != 0xF0 || body[3] != 0x32)
                throw new S7Exception(ERR_ISO_INVALID_PDU);

            var s7 = COTP_DT_SIZE;
            var type = body[s7 + 1];
            var reference = (ushort)((body[s7 + 4] << 8) | body[s7 + 5]);
            var parameterLength = (body[s7 + 6] << 8) | body[s7 + 7];
            var dataLength = (body[s7 + 8] << 8) | body[s7 + 9];
            if (type != 0x03 || reference != _pduReference)
                throw new S7Exception(ERR_CLI_INVALID_PLC_ANSWER);
            if (body[s7 + 10] != 0 || body[s7 + 11] != 0)
                throw new S7Exception(failCode);
            if (body.Length < s7 + 12 + parameterLength + dataLength)
                throw new S7Exception(ERR_ISO_INVALID_DATA_SIZE);

            var parameters = new byte[parameterLength];
            var data = new byte[dataLength];
            Buffer.BlockCopy(body, s7 + 12, parameters, 0, parameterLength);
            Buffer.BlockCopy(body, s7 + 12 + parameterLength, data, 0, dataLength);
            return new S7Answer(parameters, data);
        }

        private sealed class S7Answer
        {
            public S7Answer(byte[] parameters, byte[] data)
            {
                Parameters = parameters;
                Data = data;
            }

            public byte[] Parameters { get; }

            public byte[] Data { get; }
        }
    }
}
