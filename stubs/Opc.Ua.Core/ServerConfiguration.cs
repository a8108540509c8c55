// Plain in-process stand-in for the OPC UA stack: the server settings of an application. The stand-in
// applies the endpoint, session, subscription and queue limits; the thread and continuation-point
// settings only size a real network server.
namespace Opc.Ua
{
    public class ServerConfiguration
    {
        /// <summary>The endpoint URLs the server is reached at.</summary>
        public StringCollection BaseAddresses { get; set; } = new StringCollection();

        public UserTokenPolicyCollection UserTokenPolicies { get; set; } = new UserTokenPolicyCollection();

        public ServerSecurityPolicyCollection SecurityPolicies { get; set; } = new ServerSecurityPolicyCollection();

        public int MinRequestThreadCount { get; set; } = 10;

        public int MaxRequestThreadCount { get; set; } = 100;

        public int MaxQueuedRequestCount { get; set; } = 200;

        public int MaxSessionCount { get; set; } = 100;

        /// <summary>Milliseconds.</summary>
        public int MinSessionTimeout { get; set; } = 10000;

        /// <summary>Milliseconds.</summary>
        public int MaxSessionTimeout { get; set; } = 3600000;

        public int MaxBrowseContinuationPoints { get; set; } = 10;

        public int MaxHistoryContinuationPoints { get; set; } = 100;

        public int MaxSubscriptionCount { get; set; } = 100;

        /// <summary>Milliseconds.</summary>
        public int MinSubscriptionLifetime { get; set; } = 10000;

        /// <summary>Milliseconds.</summary>
        public int MaxSubscriptionLifetime { get; set; } = 3600000;

        /// <summary>Milliseconds.</summary>
        public double MinPublishingInterval { get; set; } = 100;

        /// <summary>Milliseconds.</summary>
        public double MaxPublishingInterval { get; set; } = 3600000;

        /// <summary>Milliseconds; the publishing interval is rounded up to a multiple of it.</summary>
        public int PublishingResolution { get; set; } = 50;

        public int MaxMessageQueueSize { get; set; } = 100;

        public int MaxNotificationQueueSize { get; set; } = 100;

        public int MaxNotificationsPerPublish { get; set; } = 1000;
    }
}
