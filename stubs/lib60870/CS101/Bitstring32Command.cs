// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Bitstring of 32 bits command. Type C_BO_NA_1.
    /// </summary>
    public class Bitstring32Command : InformationObject
    {
        public Bitstring32Command(int objectAddress, uint value)
            : this(objectAddress, value, TypeID.C_BO_NA_1)
        {
        }

        protected Bitstring32Command(int objectAddress, uint value, TypeID type)
            : base(objectAddress, type)
        {
            Value = value;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal Bitstring32Command(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 4 + extraSize, out var address);
            ObjectAddress = address;
            Value = ReadUInt(m, i);
        }

        public uint Value { get; set; }

        public override int GetEncodedSize() => 4;

        protected override void EncodeElement(List<byte> frame)
        {
            AddUInt(frame, Value);
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new Bitstring32Command(p, m, i, s, type, extraSize), 4 + extraSize);
    }
}
