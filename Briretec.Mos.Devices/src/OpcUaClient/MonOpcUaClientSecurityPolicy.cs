/*
 * Security policy choices with explicit values from None 0 to Basic256Sha256 3, stored as long.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.OpcUaClient
{
    public enum MonOpcUaClientSecurityPolicy : long
    {
        None = 0,

        Basic128Rsa15 = 1,

        Basic256 = 2,

        Basic256Sha256 = 3
    }
}
