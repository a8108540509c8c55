/*
 * Octet counts for the cause of transmission, where each value equals its byte count.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870
{
    public enum MonSizeOfCOT : long
    {
        OneOctet = 1,

        TwoOctets = 2
    }
}
