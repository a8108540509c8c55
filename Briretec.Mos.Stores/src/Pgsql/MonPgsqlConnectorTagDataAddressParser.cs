using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Pgsql.DataAddresses;

namespace Briretec.Mos.Stores.Pgsql
{
    /// <summary>
    /// Reads the text form of a PostgreSQL connector address; tag values may be text or numbers.
    /// </summary>
    public class MonPgsqlConnectorTagDataAddressParser : MonConnectorTagDataAddressParser<MonPgsqlConnectorTagAddressPrototype, MonPgsqlConnectorTagAddressTuplePrototype>
    {
        protected override MonPgsqlConnectorTagAddressPrototype CreatePrototype(MonPrototypeSettings settings, MonPgsqlConnectorTagAddressTuplePrototype[] tuples, MonDataType dataType, string fieldKey)
        {
            return new MonPgsqlConnectorTagAddressPrototype(settings, tuples)
            {
                DataType = dataType,
                FieldKey = fieldKey
            };
        }

        protected override MonPgsqlConnectorTagAddressTuplePrototype CreateTuple(MonPrototypeSettings settings, string tagKey, string tagValue, MonDatabaseConnectorTupleDataType tupleType)
        {
            return new MonPgsqlConnectorTagAddressTuplePrototype(settings)
            {
                TagKey = tagKey,
                TagValue = tagValue,
                TupleType = tupleType
            };
        }
    }
}
