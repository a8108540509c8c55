// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Normalized measured value (NVA, -1 to 1 - 2^-15) with quality. Type M_ME_NA_1.
    /// </summary>
    public class MeasuredValueNormalized : InformationObject
    {
        public MeasuredValueNormalized(int objectAddress, float value, QualityDescriptor quality)
            : this(objectAddress, value, quality, TypeID.M_ME_NA_1)
        {
        }

        protected MeasuredValueNormalized(int objectAddress, float value, QualityDescriptor quality, TypeID type)
            : base(objectAddress, type)
        {
            NormalizedValue = value;
            Quality = quality;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal MeasuredValueNormalized(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 3 + extraSize, out var address);
            ObjectAddress = address;
            NormalizedValue = ReadShort(m, i) / 32768f;
            Quality = new QualityDescriptor(m[i + 2]);
        }

        public float NormalizedValue { get; set; }

        public QualityDescriptor Quality { get; set; }

        public override int GetEncodedSize() => 3;

        protected override void EncodeElement(List<byte> frame)
        {
            AddShort(frame, (int)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(NormalizedValue * 32768f))));
            frame.Add(Quality.EncodedValue);
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new MeasuredValueNormalized(p, m, i, s, type, extraSize), 3 + extraSize);
    }
}
