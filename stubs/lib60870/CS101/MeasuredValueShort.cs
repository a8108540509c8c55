// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Short floating point measured value (IEEE 754) with quality. Type M_ME_NC_1.
    /// </summary>
    public class MeasuredValueShort : InformationObject
    {
        public MeasuredValueShort(int objectAddress, float value, QualityDescriptor quality)
            : this(objectAddress, value, quality, TypeID.M_ME_NC_1)
        {
        }

        protected MeasuredValueShort(int objectAddress, float value, QualityDescriptor quality, TypeID type)
            : base(objectAddress, type)
        {
            Value = value;
            Quality = quality;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal MeasuredValueShort(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 5 + extraSize, out var address);
            ObjectAddress = address;
            Value = ReadFloat(m, i);
            Quality = new QualityDescriptor(m[i + 4]);
        }

        public float Value { get; set; }

        public QualityDescriptor Quality { get; set; }

        public override int GetEncodedSize() => 5;

        protected override void EncodeElement(List<byte> frame)
        {
            AddFloat(frame, Value);
            frame.Add(Quality.EncodedValue);
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new MeasuredValueShort(p, m, i, s, type, extraSize), 5 + extraSize);
    }
}
