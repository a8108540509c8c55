/*
 * Diagnostic device service: it sets communication state, updates good and bad response counts,
 * returns diagnostic info, raises CommunicationStateChanged, and exposes statistics for maximum
 * scan and polling durations and demo expiry.
 */
using System;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonDiagnosticService : IMonDeviceServiceBase
    {
        event EventHandler<MonCommunicationStateChangedEventArgs> CommunicationStateChanged;
        
        void SetCommunicationState(bool state);

        void UpdateGoodResponses();

        void UpdateBadResponses();

        MonDiagnosticInfo GetDiagnosticInfo();

        MonRuntimeStatisticProperty<long> MaxScanDuration { get; }

        MonRuntimeStatisticProperty<bool> DemoIsExpired { get; }

        MonRuntimeStatisticProperty<long> MaxPollingDurationRSP { get; }
    }
}
