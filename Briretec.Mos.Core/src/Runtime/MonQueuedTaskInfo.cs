/*
 * Keeps a count of queued tasks through plain increment, decrement and reset calls. It also
 * throttles overflow messages by asking MonDateTimeUtils.IsTimeToEx whether OVERFLOW_INTERVAL has
 * passed since the stored timestamp, which is passed by reference.
 */
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Runtime
{
    public class MonQueuedTaskInfo
    {
        private int _queuedTaskCount = 0;

        private long _lastOverflowMessage = 0L;

        private const int OVERFLOW_INTERVAL = 10 * 1000;

        public void Increase()
        {
            ++_queuedTaskCount;
        }

        public void Decrease()
        {
            --_queuedTaskCount;
        }

        public void Reset()
        {
            _queuedTaskCount = 0;
        }

        public bool ShowOverflowMessage()
        {
            return MonDateTimeUtils.IsTimeToEx(ref _lastOverflowMessage, OVERFLOW_INTERVAL, true);
        }

        public int QueuedTaskCount => _queuedTaskCount;
    }
}
