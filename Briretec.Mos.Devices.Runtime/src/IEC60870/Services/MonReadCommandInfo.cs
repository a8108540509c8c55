/*
 * Holds the read schedule for one IOA: how many registrations use it and at which update rates.
 * The rates are kept in ascending order, each with a reference count. The read period is the
 * fastest registered rate, or 500 when none is registered.
 */
using Briretec.Mos.Core.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Services
{
    public class MonReadCommandInfo
    {
        private class MonUpdateRateInfo
        {
            public MonUpdateRateInfo(uint updateRate)
            {
                UpdateRate = updateRate;
            }

            public uint UpdateRate { get; }

            public int References { get; set; }
        }

        private readonly List<MonUpdateRateInfo> _updateRateList = new List<MonUpdateRateInfo>();

        private long _lastReadTimestamp;

        private uint UpdateRate
        {
            get
            {
                // Example: rates 1000 and 250 registered give the list [250, 1000], so reads use
                // 250.
                return _updateRateList.Any() ? _updateRateList[0].UpdateRate : 500;
            }
        }

        public bool IsTimeToRead()
        {
            return MonDateTimeUtils.IsTimeToEx(ref _lastReadTimestamp, UpdateRate, true);
        }

        public void ResetTimestamp()
        {
            _lastReadTimestamp = 0;
        }

        public int Counter { get; set; }

        public void AddOrUpdateReference(uint updateRate)
        {
            // A binary search finds an existing entry for the rate. A new rate is inserted at its
            // sorted position, which keeps the first element the fastest.
            var index = _updateRateList.BinarySearchIndexOf(updateRate, x => x.UpdateRate, Comparer<uint>.Default);

            MonUpdateRateInfo updateRateInfo;
            if (index < 0)
            {
                updateRateInfo = new MonUpdateRateInfo(updateRate);
                _updateRateList.AddSorted(updateRateInfo, x => x.UpdateRate, Comparer<uint>.Default);
            }
            else
            {
                updateRateInfo = _updateRateList[index];
            }

            ++updateRateInfo.References;
        }

        /// <summary>
        /// Removing a rate that was never added does nothing. An entry goes only when its
        /// references reach zero, and UpdateRate then falls back to the next fastest rate.
        /// </summary>
        public void RemoveOrUpdateReference(uint updateRate)
        {
            var index = _updateRateList.BinarySearchIndexOf(updateRate, x => x.UpdateRate, Comparer<uint>.Default);
            if (index >= 0)
            {
                var updateRateInfo = _updateRateList[index];
                --updateRateInfo.References;

                if (updateRateInfo.References == 0)
                {
                    _updateRateList.RemoveAt(index);
                }
            }
        }
    }
}
