// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// One information object of an ASDU: its address and its element. Built from raw bytes, it
    /// holds the whole encoded object (address included) as the caller gives it, and is sent as is.
    /// </summary>
    public class InformationObject
    {
        private readonly byte[] _raw;
        private readonly TypeID _type;

        public InformationObject(byte[] data, TypeID type)
        {
            _raw = data ?? throw new ArgumentNullException(nameof(data));
            _type = type;
            ObjectAddress = data.Length > 0 ? data[0] : 0;
        }

        protected InformationObject(int objectAddress, TypeID type)
        {
            ObjectAddress = objectAddress;
            _type = type;
        }

        public int ObjectAddress { get; set; }

        public TypeID Type => _type;

        /// <summary>
        /// Octets of the element, without the address.
        /// </summary>
        public virtual int GetEncodedSize() => _raw?.Length ?? 0;

        /// <summary>
        /// Appends the object to an ASDU: the address (unless it follows the first object of a
        /// sequence) and the element.
        /// </summary>
        public virtual void Encode(List<byte> frame, ApplicationLayerParameters parameters, bool isSequence)
        {
            if (_raw != null)
            {
                frame.AddRange(_raw);
                return;
            }

            if (!isSequence)
            {
                for (var i = 0; i < parameters.SizeOfIOA; i++)
                    frame.Add((byte)(ObjectAddress >> (8 * i)));
            }

            EncodeElement(frame);
        }

        /// <summary>
        /// Size of the whole object in an ASDU.
        /// </summary>
        internal int EncodedLength(ApplicationLayerParameters parameters, bool isSequence)
        {
            return _raw != null ? _raw.Length : GetEncodedSize() + (isSequence ? 0 : parameters.SizeOfIOA);
        }

        protected virtual void EncodeElement(List<byte> frame)
        {
        }

        internal static int ReadAddress(ApplicationLayerParameters parameters, byte[] msg, int index)
        {
            if (msg.Length < index + parameters.SizeOfIOA)
                throw new ASDUParsingException("Message too small for parsing the information object address");

            var address = 0;
            for (var i = 0; i < parameters.SizeOfIOA; i++)
                address |= msg[index + i] << (8 * i);
            return address;
        }

        /// <summary>
        /// Start of the element: past the address unless the object is part of a sequence.
        /// </summary>
        internal static int ElementStart(ApplicationLayerParameters parameters, byte[] msg, int index, bool isSequence, int elementSize, out int address)
        {
            address = isSequence ? 0 : ReadAddress(parameters, msg, index);
            var start = isSequence ? index : index + parameters.SizeOfIOA;
            if (msg.Length < start + elementSize)
                throw new ASDUParsingException("Message too small for parsing the information object");
            return start;
        }

        internal static void AddFloat(List<byte> frame, float value)
        {
            var bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            frame.AddRange(bytes);
        }

        internal static float ReadFloat(byte[] msg, int index)
        {
            var bytes = new[] { msg[index], msg[index + 1], msg[index + 2], msg[index + 3] };
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);
        }

        internal static short ReadShort(byte[] msg, int index) => (short)(msg[index] | (msg[index + 1] << 8));

        internal static void AddShort(List<byte> frame, int value)
        {
            frame.Add((byte)value);
            frame.Add((byte)(value >> 8));
        }

        internal static uint ReadUInt(byte[] msg, int index) => (uint)(msg[index] | (msg[index + 1] << 8) | (msg[index + 2] << 16) | (msg[index + 3] << 24));

        internal static void AddUInt(List<byte> frame, uint value)
        {
            frame.Add((byte)value);
            frame.Add((byte)(value >> 8));
            frame.Add((byte)(value >> 16));
            frame.Add((byte)(value >> 24));
        }
    }
}
