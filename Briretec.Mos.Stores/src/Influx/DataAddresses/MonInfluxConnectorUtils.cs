using System;
using System.Collections.Generic;
using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// Represents the collection of the utility functions for the influx connector tag address.
    /// </summary>
    public class MonInfluxConnectorUtils
    {
        /// <summary>
        /// Gets the address key element to use for influx searching based on current tag address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        /// The <see cref="MonInfluxConnectorTagAddressKey" />.
        /// </returns>
        public static MonInfluxConnectorTagAddressKey GetAddressKey(IMonCommonInfluxConnectorTagAddress address)
        {
            // Builds a key from the address's current tuples. The key constructor throws when the
            // tuple sequence is null; an address with no tuples gives an empty key.
            return new MonInfluxConnectorTagAddressKey(address.GetTagAddressTuple());
        }

        /// <summary>
        /// Represents the comparer of the influx connector tag address that compares two influx tag addresses.
        /// </summary>
        public class MonInfluxTagAddressComparer : IComparer<MonInfluxConnectorTagAddressKey>
        {
            /// <summary>
            /// Compares the specified influx tag addresses.
            /// </summary>
            /// <param name="x">The influx tag address x.</param>
            /// <param name="y">The influx tag address y.</param>
            /// <returns>Zero if the influx tag addresses are equal, a negative number if y is higher or a positive number if x passed influx tag address is higher.</returns>
            public int Compare(MonInfluxConnectorTagAddressKey x, MonInfluxConnectorTagAddressKey y)
            {
                // Null is ordered before any key, and two nulls count as equal, so a sorted list
                // puts null entries first.
                if (x == null && y == null) return 0;
                if (x == null) return -1;
                if (y == null) return 1;

                // The keys are compared ordinally on their key strings, which is case-sensitive
                // and independent of culture. For example, "B" sorts before "a" because 0x42 is
                // less than 0x61.
                return string.Compare(x.GetKeyString(), y.GetKeyString(), StringComparison.Ordinal);
            }
        }
    }
}
