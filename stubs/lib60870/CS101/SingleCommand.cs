// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Single command (SCO): state, qualifier QU and select/execute. Type C_SC_NA_1.
    /// </summary>
    public class SingleCommand : InformationObject
    {
        public SingleCommand(int objectAddress, bool command, bool selectCommand, int qu)
            : this(objectAddress, command, selectCommand, qu, TypeID.C_SC_NA_1)
        {
        }

        protected SingleCommand(int objectAddress, bool command, bool selectCommand, int qu, TypeID type)
            : base(objectAddress, type)
        {
            State = command;
            Select = selectCommand;
            QU = qu;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal SingleCommand(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 1 + extraSize, out var address);
            ObjectAddress = address;
            State = (m[i] & 0x01) != 0;
            QU = (m[i] >> 2) & 0x1F;
            Select = (m[i] & 0x80) != 0;
        }

        public bool State { get; set; }

        public bool Select { get; set; }

        public int QU { get; set; }

        public override int GetEncodedSize() => 1;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.Add((byte)((State ? 1 : 0) | ((QU & 0x1F) << 2) | (Select ? 0x80 : 0)));
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new SingleCommand(p, m, i, s, type, extraSize), 1 + extraSize);
    }
}
