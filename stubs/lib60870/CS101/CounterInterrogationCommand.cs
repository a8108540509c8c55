// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Counter interrogation command with its qualifier (QCC: request in bits 0-5, freeze in bits 6-7). Type C_CI_NA_1.
    /// </summary>
    public class CounterInterrogationCommand : InformationObject
    {
        public CounterInterrogationCommand(int objectAddress, byte qcc)
            : this(objectAddress, qcc, TypeID.C_CI_NA_1)
        {
        }

        protected CounterInterrogationCommand(int objectAddress, byte qcc, TypeID type)
            : base(objectAddress, type)
        {
            QCC = qcc;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal CounterInterrogationCommand(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 1 + extraSize, out var address);
            ObjectAddress = address;
            QCC = m[i];
        }

        public byte QCC { get; set; }

        public override int GetEncodedSize() => 1;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.Add(QCC);
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new CounterInterrogationCommand(p, m, i, s, type, extraSize), 1 + extraSize);
    }
}
