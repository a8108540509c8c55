// Plain in-process stand-in for the OPC UA stack: one message a subscription publishes (empty for a keep-alive).
using System;
namespace Opc.Ua
{
    public class NotificationMessage
    {
        public uint SequenceNumber { get; set; }

        public DateTime PublishTime { get; set; }

        /// <summary>Each entry holds a DataChangeNotification.</summary>
        public ExtensionObjectCollection NotificationData { get; set; } = new ExtensionObjectCollection();
    }
}
