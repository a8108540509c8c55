// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Set-point command, scaled value, with qualifier (QOS). Type C_SE_NB_1.
    /// </summary>
    public class SetpointCommandScaled : InformationObject
    {
        public SetpointCommandScaled(int objectAddress, ScaledValue value, SetpointCommandQualifier qos)
            : this(objectAddress, value, qos, TypeID.C_SE_NB_1)
        {
        }

        protected SetpointCommandScaled(int objectAddress, ScaledValue value, SetpointCommandQualifier qos, TypeID type)
            : base(objectAddress, type)
        {
            ScaledValue = value;
            QOS = qos;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal SetpointCommandScaled(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 3 + extraSize, out var address);
            ObjectAddress = address;
            ScaledValue = new ScaledValue(ReadShort(m, i));
            QOS = new SetpointCommandQualifier(m[i + 2]);
        }

        public ScaledValue ScaledValue { get; set; }

        public SetpointCommandQualifier QOS { get; set; }

        public override int GetEncodedSize() => 3;

        protected override void EncodeElement(List<byte> frame)
        {
            AddShort(frame, ScaledValue.ShortValue);
            frame.Add(QOS.GetEncodedValue());
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new SetpointCommandScaled(p, m, i, s, type, extraSize), 3 + extraSize);
    }
}
