// Stand-in S7 PLC for runs of this project (a small device written for it, no vendor code): the
// server side of ISO-on-TCP and S7 read/write var over a memory image.
using System;
using System.Collections.Generic;

namespace S7Plc
{
    /// <summary>
    /// The PLC's memory: process inputs (0x81), outputs (0x82), merkers (0x83) and data blocks (0x84).
    /// </summary>
    public sealed class PlcMemory
    {
        public const byte RETURN_OK = 0xFF;
        public const byte RETURN_OUT_OF_RANGE = 0x05;
        public const byte RETURN_NOT_AVAILABLE = 0x0A;

        private readonly object _lock = new object();
        private readonly Dictionary<int, byte[]> _areas = new Dictionary<int, byte[]>();
        private readonly Dictionary<int, byte[]> _dataBlocks = new Dictionary<int, byte[]>();

        public PlcMemory(int areaSize)
        {
            _areas[0x81] = new byte[areaSize];
            _areas[0x82] = new byte[areaSize];
            _areas[0x83] = new byte[areaSize];
        }

        public void AddDataBlock(int number, int size)
        {
            _dataBlocks[number] = new byte[size];
        }

        /// <summary>
        /// Copies count bytes at start of the area into a new array; returns an S7 return code.
        /// </summary>
        public byte Read(int area, int dbNumber, int start, int count, out byte[] data)
        {
            data = null;
            lock (_lock)
            {
                var code = Find(area, dbNumber, start, count, out var memory);
                if (code == RETURN_OK)
                {
                    data = new byte[count];
                    Buffer.BlockCopy(memory, start, data, 0, count);
                }

                return code;
            }
        }

        public byte Write(int area, int dbNumber, int start, byte[] data)
        {
            lock (_lock)
            {
                var code = Find(area, dbNumber, start, data.Length, out var memory);
                if (code == RETURN_OK)
                    Buffer.BlockCopy(data, 0, memory, start, data.Length);
                return code;
            }
        }

        private byte Find(int area, int dbNumber, int start, int count, out byte[] memory)
        {
            if (area == 0x84)
            {
                if (!_dataBlocks.TryGetValue(dbNumber, out memory))
                    return RETURN_NOT_AVAILABLE;
            }
            else if (!_areas.TryGetValue(area, out memory))
            {
                return RETURN_NOT_AVAILABLE;
            }

            return start < 0 || count < 0 || start + count > memory.Length ? RETURN_OUT_OF_RANGE : RETURN_OK;
        }
    }
}
