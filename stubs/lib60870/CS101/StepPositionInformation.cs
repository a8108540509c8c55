// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Step position: a 7-bit signed value with transient flag (VTI) and quality (QDS). Type M_ST_NA_1.
    /// </summary>
    public class StepPositionInformation : InformationObject
    {
        public StepPositionInformation(int objectAddress, int value, bool isTransient, QualityDescriptor quality)
            : this(objectAddress, value, isTransient, quality, TypeID.M_ST_NA_1)
        {
        }

        protected StepPositionInformation(int objectAddress, int value, bool isTransient, QualityDescriptor quality, TypeID type)
            : base(objectAddress, type)
        {
            Value = value;
            Transient = isTransient;
            Quality = quality;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal StepPositionInformation(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 2 + extraSize, out var address);
            ObjectAddress = address;
            Value = (m[i] & 0x40) != 0 ? (m[i] & 0x7F) - 128 : m[i] & 0x7F;
            Transient = (m[i] & 0x80) != 0;
            Quality = new QualityDescriptor(m[i + 1]);
        }

        public int Value { get; set; }

        public bool Transient { get; set; }

        public QualityDescriptor Quality { get; set; }

        public override int GetEncodedSize() => 2;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.Add((byte)((Value & 0x7F) | (Transient ? 0x80 : 0)));
            frame.Add(Quality.EncodedValue);
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new StepPositionInformation(p, m, i, s, type, extraSize), 2 + extraSize);
    }
}
