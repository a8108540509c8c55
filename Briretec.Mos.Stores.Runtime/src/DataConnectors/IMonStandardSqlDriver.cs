using System.Data.Common;
using System.Text;
using Briretec.Mos.Stores.DataConnectors;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
	/// <summary>
	///     Describes an SQL driver that can provide database-specific logic required by standard connectors.
	/// </summary>
	public interface IMonStandardSqlDriver
	{
		#region Methods

		/// <summary>
		///     Creates a connection string builder that is initialized with database-specific properties defined by the
		///     <see cref="IMonDatabaseChannelPrototype" />.
		/// </summary>
		/// <param name="channel">The channel.</param>
		/// <returns>A new connection string builder instance.</returns>
		DbConnectionStringBuilder CreateConnectionString(IMonDatabaseChannelPrototype channel);

		/// <summary>
		///     Creates an un-opened connection to the database.
		/// </summary>
		/// <param name="channel">The channel.</param>
		/// <returns>A new connection.</returns>
		DbConnection CreateConnection(IMonDatabaseChannelPrototype channel);

		/// <summary>
		///     Creates an un-initialized command for use with the specified connection.
		/// </summary>
		/// <param name="connection">The connection with which to create the command.</param>
		/// <param name="commandText">The command text.</param>
		/// <param name="timeoutMillis">The command timeout in milliseconds.</param>
		/// <returns>The command.</returns>
		DbCommand CreateCommand(DbConnection connection, StringBuilder commandText, int timeoutMillis);

		#endregion
	}
}
