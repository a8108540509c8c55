// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Double-point information with quality (DIQ). Type M_DP_NA_1.
    /// </summary>
    public class DoublePointInformation : InformationObject
    {
        public DoublePointInformation(int objectAddress, DoublePointValue value, QualityDescriptor quality)
            : this(objectAddress, value, quality, TypeID.M_DP_NA_1)
        {
        }

        protected DoublePointInformation(int objectAddress, DoublePointValue value, QualityDescriptor quality, TypeID type)
            : base(objectAddress, type)
        {
            Value = value;
            Quality = quality;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal DoublePointInformation(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 1 + extraSize, out var address);
            ObjectAddress = address;
            Value = (DoublePointValue)(m[i] & 0x03);
            Quality = new QualityDescriptor((byte)(m[i] & 0xF0));
        }

        public DoublePointValue Value { get; set; }

        public QualityDescriptor Quality { get; set; }

        public override int GetEncodedSize() => 1;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.Add((byte)(((int)Value & 0x03) | (Quality.EncodedValue & 0xF0)));
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new DoublePointInformation(p, m, i, s, type, extraSize), 1 + extraSize);
    }
}
