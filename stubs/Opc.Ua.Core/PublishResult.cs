// Plain in-process stand-in for the OPC UA stack: one notification message a server hands to a
// session's publish call.
namespace Opc.Ua
{
    internal sealed class PublishResult
    {
        public PublishResult(uint subscriptionId, NotificationMessage message)
        {
            SubscriptionId = subscriptionId;
            Message = message;
        }

        public uint SubscriptionId { get; }

        public NotificationMessage Message { get; }
    }
}
