// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Integrated totals: a binary counter reading (BCR). Type M_IT_NA_1.
    /// </summary>
    public class IntegratedTotals : InformationObject
    {
        public IntegratedTotals(int objectAddress, BinaryCounterReading value)
            : this(objectAddress, value, TypeID.M_IT_NA_1)
        {
        }

        protected IntegratedTotals(int objectAddress, BinaryCounterReading value, TypeID type)
            : base(objectAddress, type)
        {
            BCR = value;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal IntegratedTotals(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 5 + extraSize, out var address);
            ObjectAddress = address;
            BCR = BinaryCounterReading.Decode(m, i);
        }

        public BinaryCounterReading BCR { get; set; }

        public override int GetEncodedSize() => 5;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.AddRange(BCR.Encode());
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new IntegratedTotals(p, m, i, s, type, extraSize), 5 + extraSize);
    }
}
