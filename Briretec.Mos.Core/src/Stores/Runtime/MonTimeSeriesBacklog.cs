using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// Cyclic backlog of one time series on disk: samples are buffered in memory and written to
    /// numbered files in the folder of the series; a file that reaches the file size is closed and
    /// the oldest file is dropped once more than the allowed count exist. Reading starts at the
    /// oldest sample not yet removed; RemoveAsync drops what the last read returned. The read
    /// position is kept in a file of its own, so the backlog survives a restart.
    /// </summary>
    public sealed class MonTimeSeriesBacklog : IMonTimeSeriesBacklog
    {
        private const string FILE_EXTENSION = ".tsb";
        private const string POSITION_FILE_NAME = "read.pos";
        private const char SEPARATOR = ';';

        private readonly object _lock = new object();
        private readonly string _folder;
        private readonly long _fileSize;
        private readonly int _filesCount;
        private readonly int _bufferSize;
        private readonly List<MonSingleValueDataPoint> _buffer = new List<MonSingleValueDataPoint>();

        private long _readFile;
        private long _readOffset;
        private long _pendingFile;
        private long _pendingOffset;
        private bool _hasPending;

        /// <param name="folder">The folder of the series' files.</param>
        /// <param name="fileSize">Size in bytes after which a new file is started.</param>
        /// <param name="filesCount">Files kept at most; the oldest is dropped beyond it.</param>
        /// <param name="bufferSize">Samples kept in memory before they are written.</param>
        public MonTimeSeriesBacklog(string folder, long fileSize, int filesCount, int bufferSize)
        {
            _folder = folder ?? throw new ArgumentNullException(nameof(folder));
            _fileSize = Math.Max(1024, fileSize);
            _filesCount = Math.Max(1, filesCount);
            _bufferSize = Math.Max(1, bufferSize);

            Directory.CreateDirectory(_folder);
            LoadPosition();
        }

        public void Append(IList<MonSingleValueDataPoint> samples, CancellationToken cancellationToken)
        {
            if (samples == null) throw new ArgumentNullException(nameof(samples));

            lock (_lock)
            {
                _buffer.AddRange(samples);
                if (_buffer.Count >= _bufferSize)
                {
                    WriteBuffer();
                }
            }
        }

        public Task FlushAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            lock (_lock)
            {
                WriteBuffer();
            }

            return Task.CompletedTask;
        }

        public Task<MonTimeSeriesBacklogReadResult> ReadAsync(int desiredLines, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            lock (_lock)
            {
                var data = new List<MonSingleValueDataPoint>();
                var lines = 0;
                var file = _readFile;
                var offset = _readOffset;

                foreach (var number in GetFileNumbers().Where(x => x >= file))
                {
                    if (number != file)
                    {
                        file = number;
                        offset = 0;
                    }

                    using (var stream = new FileStream(GetFilePath(number), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        stream.Seek(offset, SeekOrigin.Begin);
                        using (var reader = new StreamReader(stream, Encoding.ASCII))
                        {
                            string line;
                            while (lines < desiredLines && (line = reader.ReadLine()) != null)
                            {
                                offset += line.Length + 1;
                                lines++;
                                var point = Parse(line);
                                if (point != null)
                                {
                                    data.Add(point);
                                }
                            }
                        }
                    }

                    if (lines >= desiredLines)
                    {
                        break;
                    }
                }

                _pendingFile = file;
                _pendingOffset = offset;
                _hasPending = lines > 0;

                return Task.FromResult(lines == 0
                    ? MonTimeSeriesBacklogReadResult.Empty
                    : new MonTimeSeriesBacklogReadResult(data, lines));
            }
        }

        public Task RemoveAsync(CancellationToken cancellationToken)
        {
            lock (_lock)
            {
                if (_hasPending)
                {
                    _readFile = _pendingFile;
                    _readOffset = _pendingOffset;
                    _hasPending = false;

                    // Files read to their end are dropped, except the one still written to.
                    var numbers = GetFileNumbers();
                    foreach (var number in numbers.Where(x => x < _readFile))
                    {
                        File.Delete(GetFilePath(number));
                    }

                    var last = numbers.LastOrDefault();
                    if (_readFile != last && File.Exists(GetFilePath(_readFile)) &&
                        new FileInfo(GetFilePath(_readFile)).Length <= _readOffset)
                    {
                        File.Delete(GetFilePath(_readFile));
                    }

                    SavePosition();
                }
            }

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            lock (_lock)
            {
                WriteBuffer();
            }
        }

        private void WriteBuffer()
        {
            if (_buffer.Count == 0) return;

            var numbers = GetFileNumbers();
            var current = numbers.Count == 0 ? Math.Max(_readFile, 1) : numbers[numbers.Count - 1];
            var path = GetFilePath(current);
            if (File.Exists(path) && new FileInfo(path).Length >= _fileSize)
            {
                current++;
                path = GetFilePath(current);
            }

            var text = new StringBuilder();
            foreach (var point in _buffer)
            {
                text.Append((int)MonTimeSeriesDataPointType.SingleValue).Append(SEPARATOR)
                    .Append(point.UtcTime.Ticks.ToString(CultureInfo.InvariantCulture)).Append(SEPARATOR)
                    .Append(point.Value.ToString("R", CultureInfo.InvariantCulture)).Append(SEPARATOR)
                    .Append(((int)point.Status).ToString(CultureInfo.InvariantCulture)).Append('\n');
            }

            File.AppendAllText(path, text.ToString(), Encoding.ASCII);
            _buffer.Clear();

            // Cyclic: beyond the allowed count the oldest files go, with what was not sent yet.
            numbers = GetFileNumbers();
            while (numbers.Count > _filesCount)
            {
                File.Delete(GetFilePath(numbers[0]));
                if (_readFile <= numbers[0])
                {
                    _readFile = numbers[1];
                    _readOffset = 0;
                    _hasPending = false;
                    SavePosition();
                }

                numbers.RemoveAt(0);
            }
        }

        private static MonSingleValueDataPoint Parse(string line)
        {
            var parts = line.Split(SEPARATOR);
            if (parts.Length != 4 || parts[0] != ((int)MonTimeSeriesDataPointType.SingleValue).ToString(CultureInfo.InvariantCulture))
            {
                return null;
            }

            if (!long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var ticks) ||
                !double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ||
                !int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out var status))
            {
                return null;
            }

            return new MonSingleValueDataPoint(new DateTime(ticks, DateTimeKind.Utc), value, (MonValueStatus)status);
        }

        private List<long> GetFileNumbers()
        {
            return Directory.GetFiles(_folder, "*" + FILE_EXTENSION)
                .Select(x => long.TryParse(Path.GetFileNameWithoutExtension(x), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : -1)
                .Where(x => x > 0)
                .OrderBy(x => x)
                .ToList();
        }

        private string GetFilePath(long number)
        {
            return Path.Combine(_folder, number.ToString("D10", CultureInfo.InvariantCulture) + FILE_EXTENSION);
        }

        private void LoadPosition()
        {
            _readFile = 1;
            _readOffset = 0;
            var path = Path.Combine(_folder, POSITION_FILE_NAME);
            if (!File.Exists(path)) return;

            var parts = File.ReadAllText(path).Split(SEPARATOR);
            if (parts.Length == 2 &&
                long.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var file) &&
                long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var offset))
            {
                _readFile = file;
                _readOffset = offset;
            }
        }

        private void SavePosition()
        {
            File.WriteAllText(Path.Combine(_folder, POSITION_FILE_NAME),
                _readFile.ToString(CultureInfo.InvariantCulture) + SEPARATOR + _readOffset.ToString(CultureInfo.InvariantCulture));
        }
    }
}
