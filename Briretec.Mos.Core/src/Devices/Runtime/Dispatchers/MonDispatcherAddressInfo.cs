/*
 * Per-address dispatch record holding the address's hash code, a copy of its tags and its update
 * rate, plus last-time fields that callers set.
 */
using Briretec.Mos.Core.DataAddress;
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    public class MonDispatcherAddressInfo
    {
        public MonDispatcherAddressInfo(IMonDataAddressPrototype address, IEnumerable<IMonSomeTag> tags, uint updateRate)
        {
            AddressHashCode = address.GetHashCode();
            // A null tag sequence yields an empty list, and the new list is independent of the
            // sequence passed in.
            this.Tags = new List<IMonSomeTag>(tags ?? new IMonSomeTag[0]);
            UpdateRate = updateRate;
        }

        public int AddressHashCode { get; private set; }

        public List<IMonSomeTag> Tags { get; private set; }

        public uint UpdateRate { get; private set; }

        public DateTime LastTimeUtc { get; set; }

        public long LastTimestamp { get; set; }
    }
}
