// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Read command: the address alone. Type C_RD_NA_1.
    /// </summary>
    public class ReadCommand : InformationObject
    {
        public ReadCommand(int objectAddress)
            : this(objectAddress, TypeID.C_RD_NA_1)
        {
        }

        protected ReadCommand(int objectAddress, TypeID type)
            : base(objectAddress, type)
        {
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal ReadCommand(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            ElementStart(parameters, m, index, isSequence, 0 + extraSize, out var address);
            ObjectAddress = address;
        }

        public override int GetEncodedSize() => 0;

        protected override void EncodeElement(List<byte> frame)
        {
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new ReadCommand(p, m, i, s, type, extraSize), 0 + extraSize);
    }
}
