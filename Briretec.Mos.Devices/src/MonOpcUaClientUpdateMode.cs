/*
 * OPC UA client update choices: Subscription 0 and Poll 1.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices
{
    public enum MonOpcUaClientUpdateMode : long
    {
        Subscription = 0,

        Poll = 1
    }
}
