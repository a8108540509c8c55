// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Binary counter reading (BCR): a 32-bit counter, a five-bit sequence number and the carry,
    /// adjusted and invalid flags.
    /// </summary>
    public class BinaryCounterReading
    {
        public int Value { get; set; }

        public int SequenceNumber { get; set; }

        public bool Carry { get; set; }

        public bool Adjusted { get; set; }

        public bool Invalid { get; set; }

        internal static BinaryCounterReading Decode(byte[] msg, int index)
        {
            var flags = msg[index + 4];
            return new BinaryCounterReading
            {
                Value = msg[index] | (msg[index + 1] << 8) | (msg[index + 2] << 16) | (msg[index + 3] << 24),
                SequenceNumber = flags & 0x1F,
                Carry = (flags & 0x20) != 0,
                Adjusted = (flags & 0x40) != 0,
                Invalid = (flags & 0x80) != 0
            };
        }

        internal byte[] Encode()
        {
            var flags = (byte)((SequenceNumber & 0x1F) | (Carry ? 0x20 : 0) | (Adjusted ? 0x40 : 0) | (Invalid ? 0x80 : 0));
            return new[] { (byte)Value, (byte)(Value >> 8), (byte)(Value >> 16), (byte)(Value >> 24), flags };
        }
    }
}
