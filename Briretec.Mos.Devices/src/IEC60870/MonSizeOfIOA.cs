/*
 * Object address widths, each value equal to its octet count, from 1 to 3.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870
{
    public enum MonSizeOfIOA : long
    {
        OneOctet = 1,

        TwoOctets = 2,

        ThreeOctets = 3
    }
}
