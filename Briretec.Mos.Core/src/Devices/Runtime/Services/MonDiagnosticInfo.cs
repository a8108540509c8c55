/*
 * Holds a device's diagnostic counters, timestamps and flags. The communication and demo flags can
 * be set only inside this assembly, where MonDiagnosticService keeps CommunicationLost the inverse
 * of CommunicationEstablished.
 */
using System;
using System.Xml.Serialization;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonDiagnosticInfo
    {
        public ulong GoodResponses { get; set; }

        public ulong BadResponses { get; set; }

        public DateTime LastGoodResponseUtcTime { get; set; }

        public DateTime LastBadResponseUtcTime { get; set; }

        public bool CommunicationEstablished { get; internal set; }

        public bool CommunicationLost { get; internal set; }

        public long MaxPollingDuration { get; set; }

        public long MaxScanDuration { get; set; }

        public bool DemoIsExpired { get; internal set; }
    }
}
