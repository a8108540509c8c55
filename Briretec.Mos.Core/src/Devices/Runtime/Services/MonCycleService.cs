using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Base implementation of the cycle service.
    /// </summary>
    /// <typeparam name="TDevice">Type of the channel's prototype.</typeparam>
    public abstract class MonCycleService<TDevice> : MonDeviceService<TDevice>, IMonCycleService<TDevice>
        where TDevice : IMonDevicePrototype
    {
        /// <summary>
        /// Guards the cycle prototype; CyclePrototype and Initialized read it under this lock, and
        /// BeginCycleCore runs inside it.
        /// </summary>
        protected readonly object Synchronizer = new object();

        // Prototype of the current cycle.
        private TDevice _cyclePrototype;

        protected MonCycleService([NotNull] IMonRuntimeDevice<TDevice> owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Event notifying about changing the cycle prototype.
        /// </summary>
        public event EventHandler<MonCycleActionEventArgs> PrototypeUpdated;

        /// <summary>
        /// Begins a new cycle.
        /// </summary>
        /// <param name="channel">The driver.</param>
        public void BeginCycle(IMonRuntimePrimaryDevice channel)
        {
            // Only the prototype swap is locked; the event below is raised outside the lock so
            // handlers that read CyclePrototype cannot deadlock against it.
            lock (Synchronizer)
            {
                BeginCycleCore(channel);
            }

            // Reads CyclePrototype again under the lock, so if another BeginCycle ran in between,
            // handlers see the newer prototype.
            PrototypeUpdated?.Invoke(this, new MonCycleActionEventArgs(CyclePrototype));
        }

        /// <summary>
        /// Ends the current cycle.
        /// </summary>
        /// <returns>The delay time in ms between this and the <see cref="BeginCycle"/>.</returns>
        public virtual int EndCycle()
        {
            // The base class asks for no timed follow-up; derived services override to return a
            // real delay.
            return MonDateTimeUtils.InfinityDelay;
        }

        /// <summary>
        /// Abort the current cycle.
        /// </summary>
        /// <param name="causeOfCancellation">The reason why the cycle is aborted.</param>
        public virtual void CycleCanceled(MonCauseOfCancellation causeOfCancellation)
        {
        }

        /// <summary>
        /// Returns <c>true</c> if the state of the owner has been changed.
        /// </summary>
        public bool IsPrototypeChanged
        {
            get
            {
                // Compares by reference: a new state object counts as a change even if its
                // settings are equal.
                Owner.GetState(MonRuntimeStateType.Current, out IMonObjectPrototype p);
                return !ReferenceEquals(p, CyclePrototype);
            }
        }

        /// <summary>
        ///  Gets the default prototype of the cycle.
        /// </summary>
        public TDevice CyclePrototype
        {
            get
            {
                lock (Synchronizer)
                {
                    return _cyclePrototype;
                }
            }
        }

        public bool Initialized
        {
            get
            {
                lock (Synchronizer)
                {
                    // Stays false until the first BeginCycle stores a non-null prototype.
                    return _cyclePrototype != null;
                }
            }
        }

        /// <summary>
        /// Implementation of the <see cref="BeginCycle"/>.
        /// </summary>
        /// <param name="channel">The driver.</param>
        protected virtual void BeginCycleCore(IMonRuntimePrimaryDevice channel)
        {
            // Called with Synchronizer held; overrides must not wait on anything that also takes
            // that lock.
            Owner.GetState(MonRuntimeStateType.Current, out TDevice p);
            _cyclePrototype = p;
        }
    }
}
