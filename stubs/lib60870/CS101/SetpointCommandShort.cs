// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Set-point command, short floating point value, with qualifier (QOS). Type C_SE_NC_1.
    /// </summary>
    public class SetpointCommandShort : InformationObject
    {
        public SetpointCommandShort(int objectAddress, float value, SetpointCommandQualifier qos)
            : this(objectAddress, value, qos, TypeID.C_SE_NC_1)
        {
        }

        protected SetpointCommandShort(int objectAddress, float value, SetpointCommandQualifier qos, TypeID type)
            : base(objectAddress, type)
        {
            Value = value;
            QOS = qos;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal SetpointCommandShort(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 5 + extraSize, out var address);
            ObjectAddress = address;
            Value = ReadFloat(m, i);
            QOS = new SetpointCommandQualifier(m[i + 4]);
        }

        public float Value { get; set; }

        public SetpointCommandQualifier QOS { get; set; }

        public override int GetEncodedSize() => 5;

        protected override void EncodeElement(List<byte> frame)
        {
            AddFloat(frame, Value);
            frame.Add(QOS.GetEncodedValue());
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new SetpointCommandShort(p, m, i, s, type, extraSize), 5 + extraSize);
    }
}
