// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Scaled measured value (SVA) with quality. Type M_ME_NB_1.
    /// </summary>
    public class MeasuredValueScaled : InformationObject
    {
        public MeasuredValueScaled(int objectAddress, int scaledValue, QualityDescriptor quality)
            : this(objectAddress, scaledValue, quality, TypeID.M_ME_NB_1)
        {
        }

        protected MeasuredValueScaled(int objectAddress, int scaledValue, QualityDescriptor quality, TypeID type)
            : base(objectAddress, type)
        {
            ScaledValue = new ScaledValue((short)scaledValue);
            Quality = quality;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal MeasuredValueScaled(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 3 + extraSize, out var address);
            ObjectAddress = address;
            ScaledValue = new ScaledValue(ReadShort(m, i));
            Quality = new QualityDescriptor(m[i + 2]);
        }

        public ScaledValue ScaledValue { get; set; }

        public QualityDescriptor Quality { get; set; }

        public override int GetEncodedSize() => 3;

        protected override void EncodeElement(List<byte> frame)
        {
            AddShort(frame, ScaledValue.ShortValue);
            frame.Add(Quality.EncodedValue);
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new MeasuredValueScaled(p, m, i, s, type, extraSize), 3 + extraSize);
    }
}
