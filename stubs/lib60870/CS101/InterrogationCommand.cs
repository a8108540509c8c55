// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Interrogation command with its qualifier (QOI). Type C_IC_NA_1.
    /// </summary>
    public class InterrogationCommand : InformationObject
    {
        public InterrogationCommand(int objectAddress, byte qoi)
            : this(objectAddress, qoi, TypeID.C_IC_NA_1)
        {
        }

        protected InterrogationCommand(int objectAddress, byte qoi, TypeID type)
            : base(objectAddress, type)
        {
            QOI = qoi;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal InterrogationCommand(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 1 + extraSize, out var address);
            ObjectAddress = address;
            QOI = m[i];
        }

        public byte QOI { get; set; }

        public override int GetEncodedSize() => 1;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.Add(QOI);
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new InterrogationCommand(p, m, i, s, type, extraSize), 1 + extraSize);
    }
}
