/*
 * Arguments handed to timer listeners by the task dispatcher: the run's cancellation token, the
 * tick interval and the UTC time of the tick, with one instance shared by all listeners of that
 * tick.
 */
using System;
using System.Threading;

namespace Briretec.Mos.Core.Runtime
{
    public class MonTimeSchedulerElapsedArgs
    {
        public MonTimeSchedulerElapsedArgs(CancellationToken token, uint interval, DateTime signalTime)
        {
            Token = token;
            Interval = interval;
            SignalTime = signalTime;
        }

        public CancellationToken Token { get; private set; }

        /// <summary>
        /// Интервал в мс, с которым вызывается обработчик события
        /// </summary>
        public uint Interval { get; private set; }


        public DateTime SignalTime { get; private set; }
    }
}
