// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// IntegratedTotals with a CP56Time2a time tag. Type M_IT_TB_1.
    /// </summary>
    public class IntegratedTotalsWithCP56Time2a : IntegratedTotals
    {
        public IntegratedTotalsWithCP56Time2a(int objectAddress, BinaryCounterReading value, CP56Time2a timestamp)
            : base(objectAddress, value, TypeID.M_IT_TB_1)
        {
            Timestamp = timestamp;
        }

        internal IntegratedTotalsWithCP56Time2a(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence)
            : base(parameters, m, index, isSequence, TypeID.M_IT_TB_1, 7)
        {
            Timestamp = new CP56Time2a(m, (isSequence ? index : index + parameters.SizeOfIOA) + 5);
        }

        public CP56Time2a Timestamp { get; set; }

        public override int GetEncodedSize() => 5 + 7;

        protected override void EncodeElement(List<byte> frame)
        {
            base.EncodeElement(frame);
            frame.AddRange(Timestamp.GetEncodedValue());
        }

        internal static IPrivateIOFactory TimedFactory() =>
            new DelegateIOFactory((p, m, i, s) => new IntegratedTotalsWithCP56Time2a(p, m, i, s), 5 + 7);
    }
}
