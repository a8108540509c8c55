/*
 * Qualifiers that can be combined on one address. The values are powers of two with Unspecified as
 * zero, so Tag | Timestamp is 3.
 */
using System;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    [Flags]
    public enum MonConnectorAddressQualifier : long
    {
        [MonDisplayName("None")]
        Unspecified = 0,

        [MonDisplayName("Treat as InfluxDB tag")]
        Tag = 1,

        [MonDisplayName("Timestamp (without time zone)")]
        Timestamp = 2
    }
}
