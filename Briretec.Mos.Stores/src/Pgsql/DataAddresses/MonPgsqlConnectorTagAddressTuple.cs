/*
 * Binds the generic connector tag tuple to the Pgsql tag address and its prototype type. Instances
 * come from a context through the internal constructor, or from an id and stamp through the
 * private one.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    public sealed class MonPgsqlConnectorTagAddressTuple : MonDatabaseConnectorTagAddressTuple<MonPgsqlConnectorTagAddress, MonPgsqlConnectorTagAddressTuplePrototype>, IMonPgsqlConnectorTagAddressTuple, IMonCommonPgsqlConnectorTagAddressTuple
    {
        internal MonPgsqlConnectorTagAddressTuple(IMonContext context, MonUidId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        private MonPgsqlConnectorTagAddressTuple(MonUidId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }

        /// <summary>
        /// Each call returns a new prototype built from this tuple's current state.
        /// </summary>
        public override MonPgsqlConnectorTagAddressTuplePrototype GetKnownPrototype(MonPrototypeSettings settings) => new MonPgsqlConnectorTagAddressTuplePrototype(this, settings);
        public override bool CanEditTupleType => true;
    }
}
