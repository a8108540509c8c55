/*
 * Builds Oracle connection strings from a store provider's settings and creates connections from
 * them. GetConnectionString is called first, and its builder is passed to CreateConnection, which
 * wraps the builder's text in a new OracleConnection.
 */
using Briretec.Mos.Stores.Oracle;
using Briretec.Mos.Stores.Oracle.TsAddresses;
using Oracle.ManagedDataAccess.Client;

namespace Briretec.Mos.Stores.Runtime.Oracle
{
    public static class MonOracleUtils
    {
        public const int ERROR_NAME_ALREADY_EXIST = 955;
        public const int ERROR_TRIGGER_ALREADY_EXIST = 4081;

        public static OracleConnectionStringBuilder GetConnectionString(IMonCommonOracleStoreProvider oracle, string applicationName)
        {
            var sb = new OracleConnectionStringBuilder();
            sb.DataSource = oracle.DataSource;
            sb.TnsAdmin = oracle.TnsAdminLocation;
            sb.WalletLocation = oracle.WalletLocation;
            sb.UserID = oracle.Username;
            sb.Password = oracle.Password;
            // Integer division turns the provider value into whole seconds for the builder: 15000
            // becomes 15, 2500 becomes 2, and anything below 1000 becomes 0.
            sb.ConnectionTimeout = oracle.ConnectionTimeout / 1000;

            if (!string.IsNullOrWhiteSpace(oracle.AdditionalConnectionStringParameters))
            {
                // The generated string and the extra text are joined with ";" and parsed again, so
                // the extra parameters become part of one builder instead of being set field by
                // field.
                return new OracleConnectionStringBuilder(sb + ";" +
                                                         oracle.AdditionalConnectionStringParameters);
            }

            return sb;
        }

        public static OracleConnection CreateConnection(OracleConnectionStringBuilder sb, string applicationName)
        {
            return new OracleConnection(sb.ToString());
        }
    }
}
