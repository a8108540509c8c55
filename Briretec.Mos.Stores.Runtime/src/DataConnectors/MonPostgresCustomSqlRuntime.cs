/*
 * Runtime object for a Postgres custom SQL requester. It adds no logic and only binds the custom
 * query requester base to the Postgres prototype and address types.
 */
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonPostgresCustomSqlRuntime :
        MonCustomQueryRequesterRuntime<IMonPostgresCustomSql, IMonPostgresCustomSqlPrototype,
            IMonPostgresAddressPrototype>, IMonPostgresCustomSqlRuntime
    {
        public MonPostgresCustomSqlRuntime(IMonPostgresCustomSql creator) : base(creator)
        {
        }
    }
}
