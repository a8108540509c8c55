// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    /// <summary>
    /// One IEC 104 link over a connected stream, for either side: APDU framing (start 0x68, length,
    /// four control octets), I-frames with send and receive sequence numbers, S-frames, U-frames
    /// (STARTDT, STOPDT, TESTFR), at most k unacknowledged sent I-frames, an acknowledge after w
    /// received ones, and the timeouts t1, t2 and t3.
    /// </summary>
    internal sealed class ApciSession
    {
        public const byte STARTDT_ACT = 0x07;
        public const byte STARTDT_CON = 0x0B;
        public const byte STOPDT_ACT = 0x13;
        public const byte STOPDT_CON = 0x23;
        public const byte TESTFR_ACT = 0x43;
        public const byte TESTFR_CON = 0x83;

        private const int MODULO = 32768;

        private readonly Stream _stream;
        private readonly APCIParameters _apci;
        private readonly ApplicationLayerParameters _al;
        private readonly object _lock = new object();
        private readonly Queue<ASDU> _sendQueue = new Queue<ASDU>();
        private readonly Queue<(int Seq, long Time)> _unacknowledged = new Queue<(int, long)>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        private int _sendCount;
        private int _receiveCount;
        private int _unconfirmedReceived;
        private long _firstUnconfirmedTime;
        private long _lastReceiveTime;
        private long _pendingUTime = -1;
        private int _closed;

        public ApciSession(Stream stream, APCIParameters apci, ApplicationLayerParameters al)
        {
            _stream = stream;
            _apci = apci;
            _al = al;
            _lastReceiveTime = Now;
        }

        /// <summary>
        /// An ASDU arrived in an I-frame.
        /// </summary>
        public Action<ASDU> AsduReceived { get; set; }

        /// <summary>
        /// A U-frame arrived (its control octet), after the session has reacted to it.
        /// </summary>
        public Action<byte> UFrameReceived { get; set; }

        /// <summary>
        /// The session ended; the exception tells why (null for a local close).
        /// </summary>
        public Action<Exception> Closed { get; set; }

        public ConnectionStatistics Statistics { get; } = new ConnectionStatistics();

        /// <summary>
        /// I-frames may be exchanged (STARTDT confirmed on the controlling side, received on the
        /// controlled side).
        /// </summary>
        public bool DataTransferActive { get; private set; }

        public bool IsClosed => _closed != 0;

        private static long Now => Environment.TickCount64;

        public void Start()
        {
            _ = Task.Run(ReceiveLoopAsync);
            _ = Task.Run(TimerLoopAsync);
        }

        public void SendU(byte control)
        {
            if (control == STARTDT_ACT || control == STOPDT_ACT || control == TESTFR_ACT)
                _pendingUTime = Now;
            Write(new byte[] { 0x68, 0x04, control, 0x00, 0x00, 0x00 });
        }

        public void EnqueueASDU(ASDU asdu)
        {
            lock (_lock)
                _sendQueue.Enqueue(asdu);
            SendQueued();
        }

        public void Close(Exception reason)
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
                return;

            DataTransferActive = false;
            _stop.Cancel();
            try
            {
                _stream.Dispose();
            }
            catch (IOException)
            {
            }

            Closed?.Invoke(reason);
        }

        private void SendQueued()
        {
            while (true)
            {
                byte[] frame;
                lock (_lock)
                {
                    if (!DataTransferActive || _sendQueue.Count == 0 || _unacknowledged.Count >= _apci.K || IsClosed)
                        return;

                    var asdu = _sendQueue.Dequeue().AsByteArray();
                    frame = new byte[6 + asdu.Length];
                    frame[0] = 0x68;
                    frame[1] = (byte)(4 + asdu.Length);
                    frame[2] = (byte)(_sendCount << 1);
                    frame[3] = (byte)(_sendCount >> 7);
                    frame[4] = (byte)(_receiveCount << 1);
                    frame[5] = (byte)(_receiveCount >> 7);
                    Buffer.BlockCopy(asdu, 0, frame, 6, asdu.Length);
                    _unacknowledged.Enqueue((_sendCount, Now));
                    _sendCount = (_sendCount + 1) % MODULO;
                    _unconfirmedReceived = 0;
                }

                Write(frame);
            }
        }

        private void SendS()
        {
            byte[] frame;
            lock (_lock)
            {
                frame = new byte[] { 0x68, 0x04, 0x01, 0x00, (byte)(_receiveCount << 1), (byte)(_receiveCount >> 7) };
                _unconfirmedReceived = 0;
            }

            Write(frame);
        }

        private void Write(byte[] frame)
        {
            if (frame[1] > 253)
                throw new ConnectionException("APDU longer than 255 octets.");

            try
            {
                lock (_stream)
                {
                    _stream.Write(frame, 0, frame.Length);
                    _stream.Flush();
                }

                Statistics.Sent();
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                Close(ex);
                throw new ConnectionException("Sending failed: the connection is closed.", ex);
            }
        }

        private async Task ReceiveLoopAsync()
        {
            try
            {
                var header = new byte[2];
                while (!_stop.IsCancellationRequested)
                {
                    await ReadExactlyAsync(header, 2).ConfigureAwait(false);
                    if (header[0] != 0x68 || header[1] < 4)
                        throw new IOException($"Invalid APDU start 0x{header[0]:X2} length {header[1]}.");

                    var body = new byte[header[1]];
                    await ReadExactlyAsync(body, body.Length).ConfigureAwait(false);
                    _lastReceiveTime = Now;
                    Statistics.Received();
                    Handle(body);
                }
            }
            catch (Exception ex)
            {
                Close(_stop.IsCancellationRequested ? null : ex);
            }
        }

        private void Handle(byte[] body)
        {
            if ((body[0] & 0x01) == 0)
            {
                var ns = (body[0] >> 1) | (body[1] << 7);
                var nr = (body[2] >> 1) | (body[3] << 7);
                lock (_lock)
                {
                    if (!DataTransferActive)
                        throw new IOException("I-frame received while data transfer is stopped.");
                    if (ns != _receiveCount)
                        throw new IOException($"Sequence error: received N(S) {ns}, expected {_receiveCount}.");
                    _receiveCount = (_receiveCount + 1) % MODULO;
                    if (_unconfirmedReceived++ == 0)
                        _firstUnconfirmedTime = Now;
                    Acknowledge(nr);
                }

                var asdu = new ASDU(_al, body, 4, body.Length - 4);
                AsduReceived?.Invoke(asdu);

                if (_unconfirmedReceived >= _apci.W)
                    SendS();
                SendQueued();
            }
            else if ((body[0] & 0x03) == 0x01)
            {
                var nr = (body[2] >> 1) | (body[3] << 7);
                lock (_lock)
                    Acknowledge(nr);
                SendQueued();
            }
            else
            {
                var control = body[0];
                switch (control)
                {
                    case TESTFR_ACT:
                        SendU(TESTFR_CON);
                        break;
                    case TESTFR_CON:
                        _pendingUTime = -1;
                        break;
                    case STARTDT_ACT:
                        DataTransferActive = true;
                        SendU(STARTDT_CON);
                        break;
                    case STARTDT_CON:
                        _pendingUTime = -1;
                        DataTransferActive = true;
                        break;
                    case STOPDT_ACT:
                        if (_unconfirmedReceived > 0)
                            SendS();
                        DataTransferActive = false;
                        SendU(STOPDT_CON);
                        break;
                    case STOPDT_CON:
                        _pendingUTime = -1;
                        DataTransferActive = false;
                        break;
                    default:
                        throw new IOException($"Unknown U-frame 0x{control:X2}.");
                }

                UFrameReceived?.Invoke(control);
                SendQueued();
            }
        }

        /// <summary>
        /// Drops the sent I-frames the peer acknowledges with N(R); an N(R) outside the sent but
        /// unacknowledged range ends the session.
        /// </summary>
        private void Acknowledge(int nr)
        {
            var oldest = _unacknowledged.Count > 0 ? _unacknowledged.Peek().Seq : _sendCount;
            var acknowledged = (nr - oldest + MODULO) % MODULO;
            if (acknowledged > _unacknowledged.Count)
                throw new IOException($"Received N(R) {nr} acknowledges frames that were not sent.");

            for (var i = 0; i < acknowledged; i++)
                _unacknowledged.Dequeue();
        }

        private async Task TimerLoopAsync()
        {
            try
            {
                while (!_stop.IsCancellationRequested)
                {
                    await Task.Delay(100, _stop.Token).ConfigureAwait(false);
                    var now = Now;
                    var t1 = _apci.T1 * 1000L;

                    if (_pendingUTime >= 0 && now - _pendingUTime > t1)
                        throw new TimeoutException("t1 elapsed without the confirmation of a U-frame.");

                    bool sendS;
                    lock (_lock)
                    {
                        if (_unacknowledged.Count > 0 && now - _unacknowledged.Peek().Time > t1)
                            throw new TimeoutException("t1 elapsed without the acknowledge of a sent I-frame.");
                        sendS = _unconfirmedReceived > 0 && now - _firstUnconfirmedTime >= _apci.T2 * 1000L;
                    }

                    if (sendS)
                        SendS();

                    if (_pendingUTime < 0 && now - _lastReceiveTime > _apci.T3 * 1000L)
                        SendU(TESTFR_ACT);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Close(ex);
            }
        }

        private async Task ReadExactlyAsync(byte[] buffer, int count)
        {
            var read = 0;
            while (read < count)
            {
                var n = await _stream.ReadAsync(buffer, read, count - read, _stop.Token).ConfigureAwait(false);
                if (n == 0)
                    throw new IOException("The peer closed the connection.");
                read += n;
            }
        }
    }
}
