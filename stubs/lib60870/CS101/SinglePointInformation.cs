// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Single-point information with quality (SIQ). Type M_SP_NA_1.
    /// </summary>
    public class SinglePointInformation : InformationObject
    {
        public SinglePointInformation(int objectAddress, bool value, QualityDescriptor quality)
            : this(objectAddress, value, quality, TypeID.M_SP_NA_1)
        {
        }

        protected SinglePointInformation(int objectAddress, bool value, QualityDescriptor quality, TypeID type)
            : base(objectAddress, type)
        {
            Value = value;
            Quality = quality;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal SinglePointInformation(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 1 + extraSize, out var address);
            ObjectAddress = address;
            Value = (m[i] & 0x01) != 0;
            Quality = new QualityDescriptor((byte)(m[i] & 0xF0));
        }

        public bool Value { get; set; }

        public QualityDescriptor Quality { get; set; }

        public override int GetEncodedSize() => 1;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.Add((byte)((Value ? 1 : 0) | (Quality.EncodedValue & 0xF0)));
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new SinglePointInformation(p, m, i, s, type, extraSize), 1 + extraSize);
    }
}
