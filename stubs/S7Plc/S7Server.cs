// Stand-in S7 PLC for runs of this project (a small device written for it, no vendor code): the
// server side of ISO-on-TCP and S7 read/write var over a memory image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace S7Plc
{
    /// <summary>
    /// Serves each client: TPKT framing, COTP connection request/confirm, and the S7 jobs setup
    /// communication (0xF0), read var (0x04) and write var (0x05).
    /// </summary>
    public sealed class S7Server
    {
        private const int MAX_PDU = 480;

        private readonly PlcMemory _memory;

        public S7Server(PlcMemory memory)
        {
            _memory = memory;
        }

        public async Task RunAsync(IPEndPoint endPoint, CancellationToken cancellationToken)
        {
            var listener = new TcpListener(endPoint);
            listener.Start();
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    var client = await listener.AcceptTcpClientAsync(cancellationToken).ConfigureAwait(false);
                    _ = Task.Run(() => ServeAsync(client, cancellationToken), cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                listener.Stop();
            }
        }

        private async Task ServeAsync(TcpClient client, CancellationToken cancellationToken)
        {
            using (client)
            {
                var stream = client.GetStream();
                var pduLength = 0;
                try
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        var header = await ReadExactlyAsync(stream, 4, cancellationToken).ConfigureAwait(false);
                        if (header == null)
                            return;
                        var length = (header[2] << 8) | header[3];
                        if (header[0] != 0x03 || length < 7)
                            return;
                        var body = await ReadExactlyAsync(stream, length - 4, cancellationToken).ConfigureAwait(false);
                        if (body == null)
                            return;

                        byte[] reply;
                        if (body[1] == 0xE0)
                            reply = ConnectConfirm(body);
                        else if (body[1] == 0xF0 && body.Length >= 13 && body[3] == 0x32 && body[4] == 0x01)
                            reply = Job(body, ref pduLength);
                        else
                            return;

                        await stream.WriteAsync(reply, 0, reply.Length, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (IOException)
                {
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// COTP connection confirm: the caller's reference as destination and the same parameters.
        /// </summary>
        private static byte[] ConnectConfirm(byte[] request)
        {
            var cotp = (byte[])request.Clone();
            cotp[1] = 0xD0;
            cotp[2] = request[4];
            cotp[3] = request[5];
            cotp[4] = 0x00;
            cotp[5] = 0x01;
            return Tpkt(cotp);
        }

        private byte[] Job(byte[] body, ref int pduLength)
        {
            const int s7 = 3;
            var reference = new[] { body[s7 + 4], body[s7 + 5] };
            var parameterLength = (body[s7 + 6] << 8) | body[s7 + 7];
            var dataLength = (body[s7 + 8] << 8) | body[s7 + 9];
            var parameters = Slice(body, s7 + 10, parameterLength);
            var data = Slice(body, s7 + 10 + parameterLength, dataLength);

            switch (parameters.Length > 0 ? parameters[0] : -1)
            {
                case 0xF0:
                {
                    var requested = parameters.Length >= 8 ? (parameters[6] << 8) | parameters[7] : MAX_PDU;
                    pduLength = Math.Min(requested, MAX_PDU);
                    return AckData(reference, new byte[] { 0xF0, 0x00, 0x00, 0x01, 0x00, 0x01, (byte)(pduLength >> 8), (byte)pduLength }, Array.Empty<byte>(), 0, 0);
                }
                case 0x04 when pduLength > 0:
                    return ReadVar(reference, parameters);
                case 0x05 when pduLength > 0:
                    return WriteVar(reference, parameters, data);
                default:
                    return AckData(reference, Array.Empty<byte>(), Array.Empty<byte>(), 0x81, 0x04);
            }
        }

        private byte[] ReadVar(byte[] reference, byte[] parameters)
        {
            var items = parameters[1];
            var data = new List<byte>();
            for (var i = 0; i < items; i++)
            {
                var item = Slice(parameters, 2 + i * 12, 12);
                var count = ItemBytes(item);
                var code = _memory.Read(item[8], (item[6] << 8) | item[7], StartByte(item), count, out var bytes);
                if (code == PlcMemory.RETURN_OK)
                {
                    data.AddRange(new byte[] { code, 0x04, (byte)((count * 8) >> 8), (byte)(count * 8) });
                    data.AddRange(bytes);
                    if (count % 2 == 1 && i < items - 1)
                        data.Add(0x00);
                }
                else
                {
                    data.AddRange(new byte[] { code, 0x00, 0x00, 0x00 });
                }
            }

            return AckData(reference, new byte[] { 0x04, items }, data.ToArray(), 0, 0);
        }

        private byte[] WriteVar(byte[] reference, byte[] parameters, byte[] data)
        {
            var items = parameters[1];
            var codes = new byte[items];
            var offset = 0;
            for (var i = 0; i < items; i++)
            {
                var item = Slice(parameters, 2 + i * 12, 12);
                var transport = data[offset + 1];
                var length = (data[offset + 2] << 8) | data[offset + 3];
                var count = transport == 0x03 || transport == 0x04 || transport == 0x05 ? (length + 7) / 8 : length;
                var bytes = Slice(data, offset + 4, count);
                codes[i] = count == ItemBytes(item)
                    ? _memory.Write(item[8], (item[6] << 8) | item[7], StartByte(item), bytes)
                    : (byte)0x07;
                offset += 4 + count + (count % 2 == 1 ? 1 : 0);
            }

            return AckData(reference, new byte[] { 0x05, items }, codes, 0, 0);
        }

        /// <summary>
        /// Element count times element size of an S7ANY item.
        /// </summary>
        private static int ItemBytes(byte[] item)
        {
            var count = (item[4] << 8) | item[5];
            switch (item[3])
            {
                case 0x04:
                case 0x05:
                    return count * 2;
                case 0x06:
                case 0x07:
                case 0x08:
                    return count * 4;
                default:
                    return count;
            }
        }

        private static int StartByte(byte[] item) => ((item[9] << 16) | (item[10] << 8) | item[11]) >> 3;

        private static byte[] AckData(byte[] reference, byte[] parameters, byte[] data, byte errorClass, byte errorCode)
        {
            var s7 = new byte[12 + parameters.Length + data.Length];
            s7[0] = 0x32;
            s7[1] = 0x03;
            s7[4] = reference[0];
            s7[5] = reference[1];
            s7[6] = (byte)(parameters.Length >> 8);
            s7[7] = (byte)parameters.Length;
            s7[8] = (byte)(data.Length >> 8);
            s7[9] = (byte)data.Length;
            s7[10] = errorClass;
            s7[11] = errorCode;
            Buffer.BlockCopy(parameters, 0, s7, 12, parameters.Length);
            Buffer.BlockCopy(data, 0, s7, 12 + parameters.Length, data.Length);

            var cotp = new byte[3 + s7.Length];
            cotp[0] = 0x02;
            cotp[1] = 0xF0;
            cotp[2] = 0x80;
            Buffer.BlockCopy(s7, 0, cotp, 3, s7.Length);
            return Tpkt(cotp);
        }

        private static byte[] Tpkt(byte[] payload)
        {
            var length = payload.Length + 4;
            var telegram = new byte[length];
            telegram[0] = 0x03;
            telegram[2] = (byte)(length >> 8);
            telegram[3] = (byte)length;
            Buffer.BlockCopy(payload, 0, telegram, 4, payload.Length);
            return telegram;
        }

        private static byte[] Slice(byte[] source, int offset, int count)
        {
            if (offset < 0 || count < 0 || offset + count > source.Length)
                throw new IOException("Telegram shorter than its headers say.");
            var result = new byte[count];
            Buffer.BlockCopy(source, offset, result, 0, count);
            return result;
        }

        private static async Task<byte[]> ReadExactlyAsync(NetworkStream stream, int count, CancellationToken cancellationToken)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = await stream.ReadAsync(buffer, read, count - read, cancellationToken).ConfigureAwait(false);
                if (n == 0)
                    return null;
                read += n;
            }

            return buffer;
        }
    }
}
