// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104.InformationObjects
{
    /// <summary>
    /// Test command with time tag, C_TS_TA_1 (IEC 104 only): a test sequence counter and a CP56Time2a.
    /// </summary>
    public class TestCommandWithCP56Time2a : InformationObject
    {
        public TestCommandWithCP56Time2a(ushort tsc, CP56Time2a time)
            : base(0, TypeID.C_TS_TA_1)
        {
            TSC = tsc;
            Time = time;
        }

        internal TestCommandWithCP56Time2a(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence)
            : base(0, TypeID.C_TS_TA_1)
        {
            var i = ElementStart(parameters, m, index, isSequence, 9, out var address);
            ObjectAddress = address;
            TSC = (ushort)(m[i] | (m[i + 1] << 8));
            Time = new CP56Time2a(m, i + 2);
        }

        public ushort TSC { get; set; }

        public CP56Time2a Time { get; set; }

        public override int GetEncodedSize() => 9;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.Add((byte)TSC);
            frame.Add((byte)(TSC >> 8));
            frame.AddRange(Time.GetEncodedValue());
        }

        internal static IPrivateIOFactory Factory() =>
            new DelegateIOFactory((p, m, i, s) => new TestCommandWithCP56Time2a(p, m, i, s), 9);
    }
}
