/*
 * Message security modes set explicitly: None 0, Sign 1 and SignAndEncrypt 2.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.OpcUaClient
{
    public enum MonOpcUaClientSecurityPolicyMode : long
    {
        None = 0,

        Sign = 1,

        SignAndEncrypt = 2
    }
}
