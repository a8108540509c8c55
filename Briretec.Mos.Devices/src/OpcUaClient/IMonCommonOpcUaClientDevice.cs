/*
 * Declares subscription and monitoring settings for an OPC UA client device, on top of the event
 * and capacity device contracts. These are the publishing interval, notification and keep-alive
 * limits, priority, lifetime, update mode, timestamp source, sampling, queue size, deadband, data
 * change trigger and discard policy. Most numeric settings carry Range bounds for validation.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.OpcUaClient
{
    [Contracts]
    [VisibleSummaries(VisibleObjectSummaries.InModule)]
    [BindableObject]
    public interface IMonCommonOpcUaClientDevice : IMonCommonEventDevice, IMonCommonCapacityDevice
    {
        /// <summary>
        /// Publishing allows 100 to 600000 and sampling 0 to 600000; no unit is declared in this
        /// contract.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 1)]
        [Range(MinValue = 100, MaxValue = 600000)]
        int PublishingInterval { get; set; }

        [VerboseName]
        [BindableProperty(Index = 2)]
        [Range(MinValue = 0, MaxValue = 65536)]
        int MaxNotificationsPerPublish { get; set; }

        [VerboseName]
        [BindableProperty(Index = 3)]
        [Range(MinValue = 5, MaxValue = 10000)]
        int KeepAliveCount { get; set; }

        /// <summary>
        /// Priority is a byte, so 0 to 255; lifetime has no Range.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 4)]
        byte SubscriptionPriority { get; set; }

        [VerboseName]
        [BindableProperty(Index = 7)]
        int LifetimeCount { get; set; }

        /// <summary>
        /// Declared uint yet bounded 0 to 65536, like MaxNotificationsPerPublish, which is an int.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 8)]
        [Range(MinValue = 0, MaxValue = 65536)]
        uint ReapplyingChanges { get; set; }

        [VerboseName]
        [BindableProperty(Index = 9)]
        MonOpcUaClientUpdateMode UpdateMode { get; set; }

        [VerboseName]
        [BindableProperty(Index = 10)]
        MonOpcUaClientTimestampSettings UsedTimestamp { get; set;  }

        [VerboseName]
        [BindableProperty(Index = 11)]
        [Range(MinValue = 0, MaxValue = 600000)]
        int SampleInterval { get; set; }

        [VerboseName]
        [BindableProperty(Index = 12)]
        [Range(MinValue = 1, MaxValue = 10000)]
        int QueueSize { get; set; }

        /// <summary>
        /// Deadband has a type of None, Percent or Absolute and a double value with no Range.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 13)]
        MonOpcUaClientDeadbandType DeadbandType { get; set; }

        [VerboseName]
        [BindableProperty(Index = 14)]
        double DeadbandValue { get; set; }

        [VerboseName]
        [BindableProperty(Index = 15)]
        MonOpcUaClientDataChangeTrigger DataChangeTrigger { get; set; }

        [VerboseName]
        [BindableProperty(Index = 16)]
        bool DiscardOldest { get; set; }
    }
}
