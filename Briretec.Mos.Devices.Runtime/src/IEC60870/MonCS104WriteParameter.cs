/*
 * Adds a time fixed at construction to the common-address parameter, plus an ASDU and a value that
 * callers may set later.
 */
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using System;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    public class MonCS104WriteParameter : MonCS104AwaitParameter
    {
        public MonCS104WriteParameter(DateTime time, int commonAddress) : base(commonAddress)
        {
            Time = time;
        }

        public DateTime Time { get; }

        public ASDU ASDU { get; set; }

        public object Value { get; set; }
    }
}
