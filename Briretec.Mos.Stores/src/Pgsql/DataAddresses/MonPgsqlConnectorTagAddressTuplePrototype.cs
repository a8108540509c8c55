using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Connectors;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    /// <summary>
    /// Editable copy of one tag pair of a PostgreSQL connector address.
    /// </summary>
    public sealed class MonPgsqlConnectorTagAddressTuplePrototype : MonDatabaseConnectorTagAddressTuplePrototype<MonPgsqlConnectorTagAddress, MonPgsqlConnectorTagAddressTuple>,
        IMonCommonPgsqlConnectorTagAddressTuple
    {
        internal MonPgsqlConnectorTagAddressTuplePrototype(MonPgsqlConnectorTagAddressTuple original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        public MonPgsqlConnectorTagAddressTuplePrototype(MonPrototypeSettings settings)
            : base(settings)
        {
        }

        [JsonConstructor]
        private MonPgsqlConnectorTagAddressTuplePrototype(MonUidId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonPgsqlConnectorTagAddressTuple CreateObject(MonPgsqlConnectorTagAddress owner, MonUidId newId, MonInstanceOptions options)
        {
            // The tuple is made by its address, so it lands in the address's tuple list.
            return owner.AddTupleInternal(newId, options);
        }

        public override bool CanEditTupleType => true;
    }
}
