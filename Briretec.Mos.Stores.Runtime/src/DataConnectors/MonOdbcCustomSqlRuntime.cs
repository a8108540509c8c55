/*
 * Runtime object for an ODBC custom SQL requester. It adds no behaviour of its own and binds the
 * custom query requester base to the ODBC prototype and address types.
 */
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonOdbcCustomSqlRuntime :
        MonCustomQueryRequesterRuntime<IMonOdbcCustomSql, IMonOdbcCustomSqlPrototype, IMonOdbcAddressPrototype>,
        IMonOdbcCustomSqlRuntime
    {
        public MonOdbcCustomSqlRuntime(IMonOdbcCustomSql creator) : base(creator)
        {
        }
    }
}
