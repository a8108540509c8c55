using System.Collections.Generic;
using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// Represents the influx tag search address key with the value pair of tags.
    /// </summary>
    public sealed class MonInfluxTagPair : MonConnectorTagPair
    {
        /// <summary>
        /// Creates a new instance of the <see cref="MonInfluxTagPair"/> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown when the required parameter is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the tag value is an empty string.</exception>
        /// <param name="tagKey">The tag key reference.</param>
        /// <param name="tagValue">The tag value reference.</param>
        public MonInfluxTagPair(string tagKey, string tagValue)
            : base(tagKey, tagValue, MonDatabaseConnectorTupleDataType.String)
        {
        }
    }

    /// <summary>
    /// Represents the tag address key with the value pair of tags for the influx, which determines leaf of the tag search address tree.
    /// Combination of pairs represents full address path.
    /// As an example let's assume the following data structure:
    /// Key_1: Value_1
    /// Key_2: Value_2
    /// Key_3: Value_3
    /// 
    /// The set of those tags creates address path, and as such can be used to find result value:
    /// key_1("value_1").key_2("value_2").key_3("value_3")
    /// </summary>
    /// <seealso cref="MonConnectorTagAddressKey{MonInfluxTagPair}" />
    public sealed class MonInfluxConnectorTagAddressKey : MonConnectorTagAddressKey<MonInfluxTagPair>
    {
        /// <summary>
        /// Creates a new instance value of the <see cref="MonInfluxConnectorTagAddressKey" /> object
        /// used to acquire a specific data value from a database.
        /// In terms of the influx language, one instance of this class represents a single parameter of the WHERE clause and
        /// this clause can consist of several conditions leading to actual value store.
        /// </summary>
        /// <param name="tuples">Collection of the tag set tuples.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the required parameter is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the count of the tuples is zero.</exception>
        public MonInfluxConnectorTagAddressKey(IEnumerable<IMonCommonDatabaseConnectorTagAddressTuple> tuples)
            : base(tuples)
        {
        }

        /// <summary>
        /// Creates a new instance value of the <see cref="MonInfluxConnectorTagAddressKey"/> object
        /// used to acquire a specific data value from a database.
        /// In terms of the influx language, one instance of this class represents a single parameter of the WHERE clause and
        /// this clause can consist of several conditions leading to actual value store.
        /// </summary>
        /// <param name="pairs">Collection of the tag pairs.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the required parameter is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the count of pairs is zero.</exception>
        public MonInfluxConnectorTagAddressKey(IEnumerable<MonInfluxTagPair> pairs)
            : base(pairs)
        {
        }

        /// <summary>
        /// Gets the tag pair from the tuple.
        /// </summary>
        /// <param name="tuple">The tuple.</param>
        /// <returns>The tag pair.</returns>
        public override MonInfluxTagPair GetTagPair(IMonCommonDatabaseConnectorTagAddressTuple tuple)
        {
            // Only the key and the value are carried over from the tuple. The pair is always typed
            // as String, whatever tuple type the source holds, because MonInfluxTagPair fixes that
            // type in its constructor.
            return new MonInfluxTagPair(tuple.TagKey, tuple.TagValue);
        }
    }
}
