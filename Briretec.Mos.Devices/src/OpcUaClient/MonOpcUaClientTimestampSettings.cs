/*
 * Timestamp choices with explicit values: Source 0 or Server 1.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.OpcUaClient
{
    public enum MonOpcUaClientTimestampSettings : long
    {
        Source = 0,

        Server = 1
    }
}
