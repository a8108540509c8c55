/*
 * Runtime object for an ODBC time-stamped SQL requester, exposed as the ODBC time-series data set
 * runtime. All behaviour comes from the time-stamped requester base, bound here to ODBC prototype
 * and address types.
 */
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonOdbcTimeStampedRequesterRuntime :
        MonTimeStampedRequesterRuntime<IMonOdbcTimeStampedSql, IMonOdbcTimeStampedSqlPrototype, IMonOdbcAddressPrototype>,
        IMonOdbcTimeSeriesDataSetRuntime
    {
        public MonOdbcTimeStampedRequesterRuntime(IMonOdbcTimeStampedSql creator) : base(creator)
        {
        }
    }
}
