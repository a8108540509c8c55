/*
 * Schedule choices with explicit values: Disabled 0 and Periodically 1.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870
{
    public enum MonIEC60870Schedule : long
    {
        Disabled = 0,

        Periodically = 1
    }
}
