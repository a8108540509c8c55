// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// SetpointCommandScaled with a CP56Time2a time tag. Type C_SE_TB_1.
    /// </summary>
    public class SetpointCommandScaledWithCP56Time2a : SetpointCommandScaled
    {
        public SetpointCommandScaledWithCP56Time2a(int objectAddress, ScaledValue value, SetpointCommandQualifier qos, CP56Time2a timestamp)
            : base(objectAddress, value, qos, TypeID.C_SE_TB_1)
        {
            Timestamp = timestamp;
        }

        internal SetpointCommandScaledWithCP56Time2a(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence)
            : base(parameters, m, index, isSequence, TypeID.C_SE_TB_1, 7)
        {
            Timestamp = new CP56Time2a(m, (isSequence ? index : index + parameters.SizeOfIOA) + 3);
        }

        public CP56Time2a Timestamp { get; set; }

        public override int GetEncodedSize() => 3 + 7;

        protected override void EncodeElement(List<byte> frame)
        {
            base.EncodeElement(frame);
            frame.AddRange(Timestamp.GetEncodedValue());
        }

        internal static IPrivateIOFactory TimedFactory() =>
            new DelegateIOFactory((p, m, i, s) => new SetpointCommandScaledWithCP56Time2a(p, m, i, s), 3 + 7);
    }
}
