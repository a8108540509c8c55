/*
 * Trigger levels, each adding one field: Status 0, StatusValue 1, StatusValueTimestamp 2.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.OpcUaClient
{
    public enum MonOpcUaClientDataChangeTrigger : long
    {
        Status = 0,

        StatusValue = 1,

        StatusValueTimestamp = 2
    }
}
