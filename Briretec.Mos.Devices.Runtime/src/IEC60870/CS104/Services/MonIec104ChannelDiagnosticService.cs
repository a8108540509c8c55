/*
 * Exposes the receive and send message counters and the last connection event of an IEC 104
 * channel as runtime diagnostic properties. The constructor binds each value to a property of the
 * diagnostic info object through a projection, and FillProperties publishes the three projections
 * after the base properties. SpecialActionAsync copies message statistics from the channel
 * service's current client from time to time. LastConnectionEvent is public because
 * MonIec104ChannelService writes it from its connection handler.
 */
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870.CS104;

namespace Briretec.Mos.Devices.Runtime.IEC60870.CS104.Services
{
    public class MonIec104ChannelDiagnosticInfo : MonDiagnosticInfo
    {
        public int RecvCounter { get; internal set; }

        public int SentCounter { get; internal set; }

        public int LastConnectionEvent { get; internal set; } = -1;
    }

    public class MonIec104ChannelDiagnosticService : MonIec104DiagnosticService<IMonIEC104PrimaryDevicePrototype, MonIec104ChannelDiagnosticInfo>, IMonSpecialActionProducer
    {
        /// <summary>
        /// Timestamp passed by reference to MonDateTimeUtils.IsTimeToEx, which decides when
        /// SpecialActionAsync refreshes the statistics.
        /// </summary>
        private long _diagnosticUpdateTime;
        private readonly MonRuntimeStatisticProperty<int>
            _recvCounter, //R
            _sentCounter; //S

        public MonRuntimeStatisticProperty<int> LastConnectionEvent { get; }

        public MonIec104ChannelDiagnosticService([NotNull] IMonRuntimeDevice<IMonIEC104PrimaryDevicePrototype> owner)
            : base(owner)
        {
            //ChannelDiagnosticService has RecvCounter property
            var recvProperty = MonLambdaUtils.GetPropertyInfo<MonIec104ChannelDiagnosticInfo>(Instance, x => x.RecvCounter);
            _recvCounter = MonMosUtils.CreateDiagnosticPropertyProjection<int>(Owner, Instance, recvProperty);
            // Each projection is created and then set to zero, so the property holds a value
            // before the first statistics refresh.
            _recvCounter.UpdateValue(default(int));

            //ChannelDiagnosticService has SentCounter property
            var sentProperty = MonLambdaUtils.GetPropertyInfo<MonIec104ChannelDiagnosticInfo>(Instance, x => x.SentCounter);
            _sentCounter = MonMosUtils.CreateDiagnosticPropertyProjection<int>(Owner, Instance, sentProperty);
            _sentCounter.UpdateValue(default(int));
            
            //ChannelDiagnosticService has LastConnectionEvent property
            var lastConnectionEventProperty = MonLambdaUtils.GetPropertyInfo<MonIec104ChannelDiagnosticInfo>(Instance, x => x.LastConnectionEvent);
            LastConnectionEvent = MonMosUtils.CreateDiagnosticPropertyProjection<int>(Owner, Instance, lastConnectionEventProperty);
            LastConnectionEvent.UpdateValue(default(int));
        }

        public override void FillProperties(MonRuntimeObjectPropertyCollection collection)
        {
            base.FillProperties(collection);
            collection.Add(_recvCounter);
            collection.Add(_sentCounter);
            collection.Add(LastConnectionEvent);
        }

        public Task SpecialActionAsync(MonSpecialActionParameters @params)
        {
            // Statistics are copied only when IsTimeToEx, given the stored timestamp and 1000,
            // passes; otherwise the call returns a completed task without touching the client.
            if (MonDateTimeUtils.IsTimeToEx(ref _diagnosticUpdateTime, 1000, true))
            {
                // The client is looked up through the channel service's current driver on every
                // refresh rather than cached, so the counters come from whichever driver is
                // current at that moment.
                var client = Owner.GetService<MonIec104ChannelService>().CurrentDriver().Client;
                _recvCounter.Value = client.GetStatistics().RcvdMsgCounter;
                _sentCounter.Value = client.GetStatistics().SentMsgCounter;
            }

            return Task.CompletedTask;
        }
    }
}
