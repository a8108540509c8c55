/*
 * Holds one decoded IEC 60870 information object (address, boxed value, quality, timestamp, cause
 * of transmission and command flags), which GetValues fills before mapping.
 */
using System;
using lib60870.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Dispatchers
{
    public sealed class MonIEC60870IO
    {
        public int ObjectAddress;
        public object Value;

        public DateTime? Time; //本地时间
        public QualityDescriptor Quality;
        public ushort COT;
        public bool Transient;
        public int SequenceNumber;

        public bool IsControl;
        public bool IsSelect;
        public bool IsNegative;

        public int QU;
    }
}
