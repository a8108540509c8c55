using System.Data.Odbc;
using Jurassic;
using Jurassic.Library;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Provides ODBC functions.
    /// </summary>
    public sealed class MonJurassicOdbcInstance : MonJurassicLicensedInstance
    {
        /// <summary>
        /// Initialize new instance.
        /// </summary>
        /// <param name="target">The runtime object in which this instance is being accessed from.</param>
        /// <param name="engine">The Jurassic script engine.</param>
        public MonJurassicOdbcInstance(IMonRuntimeObject target, ScriptEngine engine) : base(target, engine)
        {
            // Registers executeScalar, executeNonQuery and openReader for scripts.
            PopulateFunctions();
            PopulateFields();
        }

        /// <summary>
        /// Executes the query and returns the first column of the first row in the result.
        /// </summary>
        /// <param name="connectionString">The ODBC connection string.</param>
        /// <param name="query">The query to execute.</param>
        /// <returns>The value, converted to an appropriate JS instance.</returns>
        [JSFunction(Name = "executeScalar")]
        public object ExecuteScalar(string connectionString, string query)
        {
            // Every ODBC helper starts the demo timer before touching the database.
            StartDemoIfNotLicensed();
            // Disposing the connection closes it even when the query throws.
            using (var con = new OdbcConnection(connectionString))
            {
                var cmd = new OdbcCommand(query)
                {
                    Connection = con,
                };
                con.Open();
                // The result is converted before the connection is disposed; a query with no rows
                // returns null, and a database null comes back as DBNull.
                return MonJurassicUtils.ToJurassic(Engine, cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Executes the query and ignores any returned data.
        /// </summary>
        /// <param name="connectionString">The ODBC connection string.</param>
        /// <param name="query">The query to execute.</param>
        [JSFunction(Name = "executeNonQuery")]
        public void ExecuteNonQuery(string connectionString, string query)
        {
            StartDemoIfNotLicensed();
            using (var con = new OdbcConnection(connectionString))
            {
                // The query text runs as given; there are no parameters.
                var cmd = new OdbcCommand(query);
                cmd.Connection = con;
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates a connection and a reader based on the <paramref name="query"/> which should be closed separately
        /// freeing the database resources. The reader will close the connection.
        /// </summary>
        /// <param name="connectionString">The ODBC connection string to connect to the database.</param>
        /// <param name="query">The select query used to read data.</param>
        /// <returns>A data reader which maintains a separate connection instance.</returns>
        [JSFunction(Name = "openReader")]
        public MonJurassicOdbcReader OpenReader(string connectionString, string query)
        {
            // Unlike the other helpers, the connection is not disposed here; the returned reader
            // owns it until close().
            StartDemoIfNotLicensed();
            var con = new OdbcConnection(connectionString);
            var cmd = new OdbcCommand(query, con);
            // If Open or ExecuteReader throws, the new connection is not closed on that path.
            con.Open();
            var reader = cmd.ExecuteReader();
            // The caller must call close() on the returned reader, or the connection stays open.
            return new MonJurassicOdbcReader(Engine, con, reader);
        }
    }
}
