/*
 * Runs interval timers on a single long-running background task. Listeners are grouped by interval
 * into MonTimerTuple entries. The loop checks every entry about once a millisecond, and when an
 * entry's interval has passed since its LastTime, it notifies all of that entry's listeners in
 * parallel and resets LastTime. The timer map and each listener list are immutable collections
 * that are replaced on change, so a pass runs over the snapshot that existed when it began.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Utils;
using System.Runtime.CompilerServices;

namespace Briretec.Mos.Core.Runtime
{
    public sealed class MonRuntimeTimeScheduler
    {
        #region Variables

        /// <summary>
        /// Keyed by interval. An interval of 0 can be stored, but it never fires.
        /// </summary>
        private ImmutableDictionary<uint, MonTimerTuple> _timers = ImmutableDictionary<uint, MonTimerTuple>.Empty;
        private CancellationTokenSource _currentTaskToken;

        #endregion

        #region Private Methods


        private void SchedulerLoop(CancellationToken cancellationToken)
        {
            while (true)
            {
                try
                {
                    foreach (var pair in _timers)
                    {
                        if (pair.Key != 0 && MonDateTimeUtils.IsTimeTo(pair.Value.LastTime, pair.Key))
                        {
                            try
                            {
                                // Parallel.ForEach waits for every listener and gathers their
                                // exceptions into one AggregateException, so a slow listener
                                // delays all other timers in the same pass.
                                pair.Value.NotifyListeners(cancellationToken, pair.Key);
                            }
                            catch (AggregateException)
                            {
                                // A failing listener must not end the loop; cancellation is checked after the pass.
                            }
                            // Read after notifying, so the next period is measured from when
                            // notification finished, not from when it was due.
                            pair.Value.LastTime = MonDateTimeUtils.UptimeMilliseconds;
                        }
                    }

                    // Cancellation is noticed only between passes, so Stop takes effect once the
                    // current pass ends.
                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                Thread.Sleep(1);
            }
        }


        #endregion

        #region Public Methods

        public void Start()
        {
            if (IsStarted)
            {
                throw new InvalidOperationException("Scheduler already started");
            }

            // A fresh source for each start. The loop holds its token through closureToken, so
            // when Stop clears the field, the running loop keeps the token it already has.
            _currentTaskToken = new CancellationTokenSource();
            var closureToken = _currentTaskToken;

            // LongRunning asks the default scheduler for a dedicated thread, because the loop does
            // not return until it is cancelled.
            var workerTask = Task.Factory.StartNew(() => { SchedulerLoop(closureToken.Token); }, closureToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void Stop()
        {
            if (IsStarted)
            {
                _currentTaskToken.Cancel();
                // Clearing the field lets Start be called again at once, possibly while the old
                // loop is still finishing its pass.
                _currentTaskToken = null;
            }
        }

        private bool IsStarted => _currentTaskToken != null;

        public void AddListener(uint interval, IMonTimeSchedulerListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException(nameof(listener));
            }

            // Listeners with the same interval share one entry, and so one LastTime.
            if (!_timers.TryGetValue(interval, out var tuple))
            {
                tuple = new MonTimerTuple();
                _timers = _timers.Add(interval, tuple);
            }

            tuple.AddListener(listener);
        }

        public void RemoveListener(IMonTimeSchedulerListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException(nameof(listener));
            }

            var removeList = new List<uint>();
            foreach (var pair in _timers)
            {
                pair.Value.RemoveListener(listener);
                // Entries left with no listeners are removed after the scan, so the loop stops
                // checking that interval.
                if (pair.Value.IsEmpty)
                {
                    removeList.Add(pair.Key);
                }
            }

            foreach (var key in removeList)
            {
                _timers = _timers.Remove(key);
            }
        }

        public ImmutableDictionary<uint, MonTimerTuple> Timers => _timers;

        #endregion

        public sealed class MonTimerTuple
        {
            #region Variables

            private ImmutableList<IMonTimeSchedulerListener> _listeners = ImmutableList<IMonTimeSchedulerListener>.Empty;

            #endregion

            #region Constructors

            public MonTimerTuple()
            {
                LastTime = MonDateTimeUtils.UptimeMilliseconds;
            }

            #endregion

            #region Public Methods

            public void AddListener(IMonTimeSchedulerListener listener)
            {
                if (listener == null)
                {
                    throw new ArgumentNullException(nameof(listener));
                }

                _listeners = _listeners.Add(listener);
            }

            public void RemoveListener(IMonTimeSchedulerListener listener)
            {
                if (listener == null)
                {
                    throw new ArgumentNullException(nameof(listener));
                }

                // ImmutableList.Remove drops only the first match, so a listener added twice to
                // the same interval stays registered once.
                _listeners = _listeners.Remove(listener);
            }

            public void NotifyListeners(CancellationToken token, uint interval)
            {
                Parallel.ForEach(_listeners, (l) => l.TimeElapsed(token, interval));
            }

            public bool IsEmpty => _listeners.IsEmpty;

            public long LastTime { get; set; }

            public ImmutableList<IMonTimeSchedulerListener> Listeners => _listeners;

            #endregion
        }
    }
}
