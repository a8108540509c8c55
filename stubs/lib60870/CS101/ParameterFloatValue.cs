// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Parameter of measured value, short floating point, with qualifier (QPM). Type P_ME_NC_1.
    /// </summary>
    public class ParameterFloatValue : InformationObject
    {
        public ParameterFloatValue(int objectAddress, float value, byte qpm)
            : this(objectAddress, value, qpm, TypeID.P_ME_NC_1)
        {
        }

        protected ParameterFloatValue(int objectAddress, float value, byte qpm, TypeID type)
            : base(objectAddress, type)
        {
            Value = value;
            QPM = qpm;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal ParameterFloatValue(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 5 + extraSize, out var address);
            ObjectAddress = address;
            Value = ReadFloat(m, i);
            QPM = m[i + 4];
        }

        public float Value { get; set; }

        public byte QPM { get; set; }

        public override int GetEncodedSize() => 5;

        protected override void EncodeElement(List<byte> frame)
        {
            AddFloat(frame, Value);
            frame.Add(QPM);
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new ParameterFloatValue(p, m, i, s, type, extraSize), 5 + extraSize);
    }
}
