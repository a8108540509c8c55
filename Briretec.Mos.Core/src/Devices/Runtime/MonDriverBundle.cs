/*
 * Double-buffers unsolicited data from a driver. Producers append to a draft list under Lock;
 * BeginAnalyze moves the draft into the read-only UnsolicitedBuffer and starts a fresh draft, and
 * EndAnalyze empties the buffer again. Items that arrive between these calls go to the new draft
 * and are seen in the next cycle.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public abstract class MonDriverBundle<T> : IMonDriverBundle<T>
        where T : MonScanBufferItem
    {
        #region Construction

        protected MonDriverBundle()
        {
        }
        #endregion

        #region Constants

        public const int MAX_BUFFER_SIZE = Int32.MaxValue;

        #endregion

        #region Methods

        public void BeginAnalyze()
        {
            lock ( Lock )
            {
                // The old draft is wrapped rather than copied. No further appends reach it because
                // the draft field is replaced inside the same lock.
                _unsolicitedBuffer = _draftList.AsReadOnly();
                _draftList = new List<T>();
            }
        }

        public void EndAnalyze()
        {
            // Runs without the lock; it only replaces the reference to the read buffer.
            _unsolicitedBuffer = Array.Empty<T>();
        }

        public void AddUnsolicitedData(T item, int maxSize)
        {
            lock ( Lock )
            {
                // The size cap is given on each call and passed to AddNoMoreThan.
                _draftList.AddNoMoreThan(item, maxSize);
            }
        }

        public void AddUnsolicitedData(T[] items, int maxSize)
        {
            lock ( Lock )
            {
                _draftList.AddNoMoreThan(items, maxSize);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Starts empty, so HasUnsolicitedData is false before the first BeginAnalyze.
        /// </summary>
        private IReadOnlyList<T> _unsolicitedBuffer = Array.Empty<T>();
        private List<T> _draftList = new List<T>();

        public bool HasUnsolicitedData => _unsolicitedBuffer.Count > 0;

        public IReadOnlyList<T> UnsolicitedBuffer => _unsolicitedBuffer;

        /// <summary>
        /// This is suppplied to make sure something external does not interfere.
        /// Just makes it safer in the scenarios where developer may need to explicitly lock.
        /// </summary>
        public object Lock { get; } = new object();

        #endregion
    }
}
