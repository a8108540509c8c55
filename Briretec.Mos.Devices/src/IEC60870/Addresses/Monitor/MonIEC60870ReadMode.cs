/*
 * Read choices with implicit values: None is 0 and Request is 1.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public enum MonIEC60870ReadMode : long
    {
        None,

        Request
    }
}
