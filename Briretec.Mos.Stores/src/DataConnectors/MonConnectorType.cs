/*
 * Lists the connector types that specific connector addresses report through ConnectorType.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.DataConnectors
{
    public enum MonConnectorType
    {
        Postgres,
        Influx2X,
        Odbc,
        Rest
    }
}
