/*
 * Holds the raw value states read for one data address, sorted by UTC time, and exposes the newest
 * one as LastValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Core.Tags.Runtime
{
    public sealed class MonRuntimeTagUpdateArgs
    {
        /// <summary>
        /// A null or empty states array throws, which guarantees that LastValue has an element. The
        /// states checks run before the address check.
        /// </summary>
        public MonRuntimeTagUpdateArgs(
            IMonDataAddressPrototype address, int addressHashCode, MonRawValueState[] states)
        {
            if (states == null)
                throw new ArgumentNullException("states");

            if (states.Length == 0)
                throw new ArgumentException("states");

            Address = address ?? throw new ArgumentNullException("address");
            AddressHashCode = addressHashCode;

            // OrderBy is a stable sort, so states with equal UtcTime keep their input order. Input
            // times t=5, t=3 give a Chronology of [t=3, t=5].
            var statesTemp = new List<Tuple<DateTime, MonRawValueState>>();
            foreach (var item in states)
                statesTemp.Add(new Tuple<DateTime, MonRawValueState>(item.UtcTime, item));
            Chronology =
                statesTemp.OrderBy(x => x.Item1).Select(x => x.Item2).ToArray();
        }

        public IMonDataAddressPrototype Address { get; private set; }
        public int AddressHashCode { get; private set; }
        public MonRawValueState[] Chronology { get; private set; }
        /// <summary>
        /// The last element has the latest UtcTime; on a tie it is the one that came last in the
        /// input.
        /// </summary>
        public MonRawValueState LastValue { get { return Chronology[Chronology.Length - 1]; } }
    }
}
