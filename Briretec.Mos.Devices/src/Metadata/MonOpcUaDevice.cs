using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.OpcUaClient;

namespace Briretec.Mos.Devices.Metadata
{
    /// <summary>
    /// Names of the settings of the OPC UA client devices, as the keys of the metadata tables in
    /// MonDeviceMetadata.
    /// </summary>
    public static class MonOpcUaDevice
    {
        public const string PropPublishingInterval = nameof(IMonCommonOpcUaClientDevice.PublishingInterval);
        public const string PropMaxNotificationsPerPublish = nameof(IMonCommonOpcUaClientDevice.MaxNotificationsPerPublish);
        public const string PropKeepAliveCount = nameof(IMonCommonOpcUaClientDevice.KeepAliveCount);
        public const string PropSubscriptionPriority = nameof(IMonCommonOpcUaClientDevice.SubscriptionPriority);
        public const string PropLifetimeCount = nameof(IMonCommonOpcUaClientDevice.LifetimeCount);
        public const string PropReapplyingChanges = nameof(IMonCommonOpcUaClientDevice.ReapplyingChanges);
        public const string PropUpdateMode = nameof(IMonCommonOpcUaClientDevice.UpdateMode);
        public const string PropUsedTimestamp = nameof(IMonCommonOpcUaClientDevice.UsedTimestamp);
        public const string PropSampleInterval = nameof(IMonCommonOpcUaClientDevice.SampleInterval);
        public const string PropQueueSize = nameof(IMonCommonOpcUaClientDevice.QueueSize);
        public const string PropDiscardOldest = nameof(IMonCommonOpcUaClientDevice.DiscardOldest);
        public const string PropDeadbandType = nameof(IMonCommonOpcUaClientDevice.DeadbandType);
        public const string PropDeadbandValue = nameof(IMonCommonOpcUaClientDevice.DeadbandValue);
        public const string PropDataChangeTrigger = nameof(IMonCommonOpcUaClientDevice.DataChangeTrigger);
        public const string PropItemsPerRequest = nameof(IMonCommonCapacityDevice.ItemsPerRequest);
        public const string PropItemsPerWrite = nameof(IMonCommonCapacityDevice.ItemsPerWrite);
        public const string PropEndpointUrl = nameof(IMonCommonOpcUaClientPrimaryDevice.EndpointUrl);
        public const string PropSecurityPolicy = nameof(IMonCommonOpcUaClientPrimaryDevice.SecurityPolicy);
        public const string PropConnectionTimeout = nameof(IMonCommonOpcUaClientPrimaryDevice.ConnectionTimeout);
        public const string PropSessionTimeout = nameof(IMonCommonOpcUaClientPrimaryDevice.SessionTimeout);
        public const string PropChannelRenewalTimeout = nameof(IMonCommonOpcUaClientPrimaryDevice.ChannelRenewalTimeout);
        public const string PropWatchdogInterval = nameof(IMonCommonOpcUaClientPrimaryDevice.WatchdogInterval);
        public const string PropReconnectInterval = nameof(IMonCommonOpcUaClientPrimaryDevice.ReconnectInterval);
        public const string PropAuthenticationMode = nameof(IMonCommonOpcUaClientPrimaryDevice.AuthenticationMode);
        public const string PropUsername = nameof(IMonCommonOpcUaClientPrimaryDevice.Username);
        public const string PropPassword = nameof(IMonCommonOpcUaClientPrimaryDevice.Password);
        public const string PropSecurityCertificate = nameof(IMonCommonOpcUaClientPrimaryDevice.SecurityCertificate);
        public const string PropCertificateVerificationMode = nameof(IMonCommonOpcUaClientPrimaryDevice.CertificateVerificationMode);
        public const string PropCertificates = nameof(MonOpcUaClientPrimaryDevice.Certificates);
        public const string PropRequestTimeout = nameof(IMonCommonDevice.RequestTimeout);
        public const string PropPollingMode = nameof(IMonCommonDevice.PollingMode);
        public const string PropWriteMode = nameof(IMonCommonDevice.WriteMode);
        public const string PropWritesPerOneLoop = nameof(IMonCommonDevice.WritesPerOneLoop);
    }
}
