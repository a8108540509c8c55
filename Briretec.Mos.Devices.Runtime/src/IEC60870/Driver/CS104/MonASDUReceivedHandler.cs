/*
 * Declares a callback that receives a caller-supplied parameter and an ASDU, and returns a bool.
 */
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    public delegate bool MonASDUReceivedHandler(object parameter, ASDU asdu);
}
