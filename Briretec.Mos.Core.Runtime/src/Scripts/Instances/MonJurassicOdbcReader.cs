using System;
using System.Data.Odbc;
using Jurassic;
using Jurassic.Library;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Provides ODBC reader functions.
    /// </summary>
    public sealed class MonJurassicOdbcReader : ObjectInstance
    {
        /// <summary>
        /// The reader owns this connection and closes it in close().
        /// </summary>
        private readonly OdbcConnection _connection;
        private readonly OdbcDataReader _reader;

        /// <summary>
        /// Initialize new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="connection">The ODBC connection.</param>
        /// <param name="reader">The ODBC data reader.</param>
        public MonJurassicOdbcReader(
            ScriptEngine engine,
            [NotNull] OdbcConnection connection,
            [NotNull] OdbcDataReader reader) : base(engine)
        {
            // Both objects are required because close() releases each of them.
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _reader = reader ?? throw new ArgumentNullException(nameof(reader));
            PopulateFunctions();
            PopulateFields();
        }

        /// <summary>
        /// Closes the data reader.
        /// </summary>
        [JSFunction(Name = "close")]
        public void Close()
        {
            // The reader is closed before its connection; closing the connection first would leave
            // the reader unusable while it is still open.
            _reader.Close();
            _connection.Close();
        }

        /// <summary>
        /// Advances to the next data set within the result set.
        /// </summary>
        [JSFunction(Name = "read")]
        public bool Read()
        {
            // Must return true before any getValue call; it returns false once the rows are used
            // up.
            return _reader.Read();
        }

        /// <summary>
        /// Gets the value of the specified column in its native format.
        /// </summary>
        /// <param name="ordinal">The column to retrieve.</param>
        /// <returns>The value of the specified column in its native format.</returns>
        [JSFunction(Name = "getValueByIndex")]
        public object GetValueByIndex(int ordinal)
        {
            // The ordinal is zero-based; an index out of range throws, and a database null comes
            // back as DBNull.
            return MonJurassicUtils.ToJurassic(Engine, _reader.GetValue(ordinal));
        }

        /// <summary>
        /// Gets the value of the specified column in its native format.
        /// </summary>
        /// <param name="fieldName">The column to retrieve.</param>
        /// <returns>The value of the specified column in its native format.</returns>
        [JSFunction(Name = "getValueByName")]
        public object GetValueByName(string fieldName)
        {
            // Column lookup throws if no column has that name.
            var ordinal = _reader.GetOrdinal(fieldName);
            return MonJurassicUtils.ToJurassic(Engine, _reader.GetValue(ordinal));
        }
    }
}
