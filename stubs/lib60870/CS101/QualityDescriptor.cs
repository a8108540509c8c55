// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Quality descriptor (QDS): overflow, blocked, substituted, not topical, invalid.
    /// </summary>
    public class QualityDescriptor
    {
        public QualityDescriptor()
        {
        }

        public QualityDescriptor(byte encodedValue)
        {
            EncodedValue = encodedValue;
        }

        public byte EncodedValue { get; set; }

        public bool Substituted { get => Get(0x20); set => Set(0x20, value); }

        public bool NonTopical { get => Get(0x40); set => Set(0x40, value); }

        public bool Invalid { get => Get(0x80); set => Set(0x80, value); }

        private bool Get(byte bit) => (EncodedValue & bit) != 0;

        private void Set(byte bit, bool value) => EncodedValue = (byte)(value ? EncodedValue | bit : EncodedValue & ~bit);
    }
}
