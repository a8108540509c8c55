// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Regulating step command (RCO): lower/higher, qualifier QU and select/execute. Type C_RC_NA_1.
    /// </summary>
    public class StepCommand : InformationObject
    {
        public StepCommand(int objectAddress, StepCommandValue command, bool select, int quality)
            : this(objectAddress, command, select, quality, TypeID.C_RC_NA_1)
        {
        }

        protected StepCommand(int objectAddress, StepCommandValue command, bool select, int quality, TypeID type)
            : base(objectAddress, type)
        {
            State = command;
            Select = select;
            QU = quality;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal StepCommand(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 1 + extraSize, out var address);
            ObjectAddress = address;
            State = (StepCommandValue)(m[i] & 0x03);
            QU = (m[i] >> 2) & 0x1F;
            Select = (m[i] & 0x80) != 0;
        }

        public StepCommandValue State { get; set; }

        public bool Select { get; set; }

        public int QU { get; set; }

        public override int GetEncodedSize() => 1;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.Add((byte)(((int)State & 0x03) | ((QU & 0x1F) << 2) | (Select ? 0x80 : 0)));
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new StepCommand(p, m, i, s, type, extraSize), 1 + extraSize);
    }
}
