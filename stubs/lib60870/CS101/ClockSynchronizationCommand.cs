// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Clock synchronization command carrying the new time. Type C_CS_NA_1.
    /// </summary>
    public class ClockSynchronizationCommand : InformationObject
    {
        public ClockSynchronizationCommand(int objectAddress, CP56Time2a newTime)
            : this(objectAddress, newTime, TypeID.C_CS_NA_1)
        {
        }

        protected ClockSynchronizationCommand(int objectAddress, CP56Time2a newTime, TypeID type)
            : base(objectAddress, type)
        {
            NewTime = newTime;
        }

        /// <summary>
        /// Decodes the element at i of m; extraSize octets (a time tag) follow it.
        /// </summary>
        internal ClockSynchronizationCommand(ApplicationLayerParameters parameters, byte[] m, int index, bool isSequence, TypeID type, int extraSize)
            : base(0, type)
        {
            var i = ElementStart(parameters, m, index, isSequence, 7 + extraSize, out var address);
            ObjectAddress = address;
            NewTime = new CP56Time2a(m, i);
        }

        public CP56Time2a NewTime { get; set; }

        public override int GetEncodedSize() => 7;

        protected override void EncodeElement(List<byte> frame)
        {
            frame.AddRange(NewTime.GetEncodedValue());
        }

        internal static IPrivateIOFactory Factory(TypeID type, int extraSize) =>
            new DelegateIOFactory((p, m, i, s) => new ClockSynchronizationCommand(p, m, i, s, type, extraSize), 7 + extraSize);
    }
}
