/*
 * Holds per-address state: a readiness flag, an ASDU timestamp and control information.
 */
using System;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Blocks
{
    public class MonCS101AddressInfoHandle
    {
        public bool ReadyToRun { get; set; }
        public DateTime ASDUTimestamp { get; set; }
        public MonCS101ControlInfo ControlInfo { get; set; }
    }
}
