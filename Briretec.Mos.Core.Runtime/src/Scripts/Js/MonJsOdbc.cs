/*
 * Runs SQL text from scripts against an ODBC source given by a connection string. Each call opens
 * its own connection; nothing is pooled or kept in this class.
 */
using System.Data.Odbc;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Scripts.Runtime.Js;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    [MonJsLicensedMember("scripts", "ODBC-IO-Process")]
    public sealed class MonJsOdbc : MonJsDependingObject
    {
        public MonJsOdbc(IMonRuntimeObject target) : base(target)
        {
        }

        public object ExecuteScalar(string connectionString, string query)
        {
            // The using block closes the connection on return. ExecuteScalar yields the first
            // column of the first row, or null when there are no rows.
            using (var conn = new OdbcConnection(connectionString))
            {
                var cmd = new OdbcCommand(query);
                cmd.Connection = conn;
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        public void ExecuteNonQuery(string connectionString, string query)
        {
            using (var conn = new OdbcConnection(connectionString))
            {
                var cmd = new OdbcCommand(query);
                cmd.Connection = conn;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The connection stays open here: both it and the live reader go to MonJurassicOdbcReader,
        /// and nothing in this method closes them.
        /// </summary>
        public MonJurassicOdbcReader OpenReader(string connectionString, string query)
        {
            var conn = new OdbcConnection(connectionString);
            var cmd = new OdbcCommand(query, conn);
            conn.Open();
            var reader = cmd.ExecuteReader();

            return new MonJurassicOdbcReader(conn, reader);
        }
    }
}
