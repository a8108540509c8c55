/*
 * Extends the diagnostic info with two subscription timestamps that anyone can read but only code
 * in this assembly can set.
 */
using Briretec.Mos.Core.Devices.Runtime.Services;
using System;
using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Services
{
    public class MonOpcUaDiagnosticInfo : MonDiagnosticInfo
    {
        public DateTime SubscriptionPublishTime
        {
            get;
            internal set;
            
        }

        public DateTime SubscriptionLastNotificationTime
        {
            get;
            internal set;

        }
    }
}
