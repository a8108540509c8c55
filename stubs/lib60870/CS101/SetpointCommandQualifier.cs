// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Qualifier of set-point command (QOS): qualifier QL in bits 0-6, select/execute in bit 7.
    /// </summary>
    public class SetpointCommandQualifier
    {
        public SetpointCommandQualifier(bool select, int ql)
        {
            Select = select;
            QL = ql;
        }

        public SetpointCommandQualifier(byte encodedValue)
        {
            Select = (encodedValue & 0x80) != 0;
            QL = encodedValue & 0x7F;
        }

        public bool Select { get; }

        public int QL { get; }

        public byte GetEncodedValue() => (byte)((QL & 0x7F) | (Select ? 0x80 : 0));
    }
}
