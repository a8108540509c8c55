/*
 * Two initialization choices with explicit values: Disabled 0 and ConnectReconnect 1.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870
{
    public enum MonIEC60870Initialization : long
    {
        Disabled = 0,

        ConnectReconnect = 1
    }
}
