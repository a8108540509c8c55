/*
 * Event data carrying one integer interval, set only through the constructor.
 */
using System;

namespace Briretec.Mos.Core.Runtime
{
    public sealed class MonTimeIntervalElapsedEventArgs : EventArgs
    {
        public MonTimeIntervalElapsedEventArgs(int interval)
        {
            Interval = interval;
        }


        public int Interval { get; private set; }
    }
}
