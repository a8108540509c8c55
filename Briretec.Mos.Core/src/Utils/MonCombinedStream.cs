using System;
using System.IO;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Read-only stream that reads the given streams one after the other. A seekable part is read
    /// from its start, whatever its position, so the same parts (the serialized slots kept in a
    /// data buffer) can be combined and read again later; for that reason the parts are left open
    /// when this stream is disposed.
    /// </summary>
    public class MonCombinedStream : Stream
    {
        private readonly Stream[] _streams;
        private readonly long _length;
        private int _current = -1;
        private long _position;

        public MonCombinedStream(params Stream[] streams)
        {
            if (streams == null) throw new ArgumentNullException(nameof(streams));

            foreach (var stream in streams)
            {
                if (stream == null) throw new ArgumentException("A stream to combine is missing", nameof(streams));

                // A part that can't seek is read from where it stands.
                _length += stream.CanSeek ? stream.Length : stream.Length - stream.Position;
            }

            _streams = streams;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null) throw new ArgumentNullException(nameof(buffer));

            if (_current < 0)
            {
                StartPart(0);
            }

            while (_current < _streams.Length)
            {
                var read = _streams[_current].Read(buffer, offset, count);

                if (read > 0)
                {
                    _position += read;
                    return read;
                }

                // The current part is exhausted; go on with the next one.
                StartPart(_current + 1);
            }

            return 0;
        }

        private void StartPart(int index)
        {
            _current = index;

            if (_current < _streams.Length && _streams[_current].CanSeek)
            {
                _streams[_current].Seek(0, SeekOrigin.Begin);
            }
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override long Length => _length;

        public override long Position
        {
            get => _position;
            set => throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
