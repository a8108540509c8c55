/*
 * Octet counts for the common address, where each value equals its byte count.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870
{
    public enum MonSizeOfCA : long
    {
        OneOctet = 1,

        TwoOctets = 2
    }
}
