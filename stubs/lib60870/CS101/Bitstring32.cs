// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Bitstring of 32 bits (BSI) with quality. Type M_BO_NA_1.
    /// </summary>
    public class Bitstring32 : InformationObject
    {
        public Bitstring32(int objectAddress, uint value, QualityDescriptor quality)
            : this(objectAddress, value, quality, TypeID.M_BO_NA_1)
        {
        }

        protected Bitstring32(int objectAddress, uint value, QualityDescriptor quality, TypeID type)
            : base(objectAddress, type)
        {
            Value = value;
            Quality = quality;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal Bitstring32(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 5 + extraSize, out var address);
            ObjectAddress = address;
            Value = ReadUInt(m, i);
            Quality = new QualityDescriptor(m[i + 4]);
        }

        public uint Value { get; set; }

        public QualityDescriptor Quality { get; set; }

        public override int GetEncodedSize() => 5;

        protected override void EncodeElement(List<byte> frame)
        {
            AddUInt(frame, Value);
            frame.Add(Quality.EncodedValue);
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new Bitstring32(p, m, i, s, type, extraSize), 5 + extraSize);
    }
}
