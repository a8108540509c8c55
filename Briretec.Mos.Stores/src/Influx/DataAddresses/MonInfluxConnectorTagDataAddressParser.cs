using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Properties;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// Represents the parser for the <see cref="MonInfluxConnectorTagAddress" /> object.
    /// </summary>
    /// <seealso cref="MonInfluxConnectorTagAddress" />
    /// <seealso cref="MonInfluxConnectorTagAddressPrototype" />
    public class MonInfluxConnectorTagDataAddressParser : MonConnectorTagDataAddressParser<MonInfluxConnectorTagAddressPrototype, MonInfluxConnectorTagAddressTuplePrototype>
    {
        /// <summary>
        /// Creates the prototype.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="tuples">The tuples.</param>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="fieldKey">The field key.</param>
        /// <returns>The newly created address prototype.</returns>
        protected override MonInfluxConnectorTagAddressPrototype CreatePrototype(MonPrototypeSettings settings, MonInfluxConnectorTagAddressTuplePrototype[] tuples, MonDataType dataType, string fieldKey)
        {
            // DataType and FieldKey are set through the object initializer, so they are applied
            // after the constructor has attached the tuples.
            return new MonInfluxConnectorTagAddressPrototype(settings, tuples)
            {
                DataType = dataType,
                FieldKey = fieldKey
            };
        }

        /// <summary>
        /// Overridable method to creates the tuple prototype associated with tag address prototype.
        /// </summary>
        /// <param name="settings">The prototype settings.</param><param name="tagKey">The tag key.</param><param name="tagValue">The tag value.</param><param name="tupleType">Type of the tuple.</param>
        /// <returns>
        /// The newly created tuple prototype instance.
        /// </returns>
        /// <exception cref="ArgumentException">Thrown when the tuple type is a number.</exception>
        protected override MonInfluxConnectorTagAddressTuplePrototype CreateTuple(MonPrototypeSettings settings, string tagKey, string tagValue, MonDatabaseConnectorTupleDataType tupleType)
        {
            // Influx tag values are compared as strings only. An address segment parsed as a
            // number is reported as a syntax error instead of being converted to text.
            if (tupleType == MonDatabaseConnectorTupleDataType.Number)
                throw new ArgumentException(Resources.MonInfluxConnectorTagDataAddressParser_InputStringHasASyntaxError);

            // Tuple prototypes are created without an owner and take their key and value from the
            // parsed text unchanged.
            return new MonInfluxConnectorTagAddressTuplePrototype(settings)
            {
                TagKey = tagKey,
                TagValue = tagValue
            };
        }
    }
}
