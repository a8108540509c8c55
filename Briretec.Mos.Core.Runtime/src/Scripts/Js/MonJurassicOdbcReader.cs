/*
 * Lets scripts step through the rows of an ODBC query result. The wrapper holds both the
 * connection and its reader and closes them together.
 */
using System;
using System.Data.Odbc;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    public sealed class MonJurassicOdbcReader : Briretec.Mos.Core.Scripts.Runtime.Js.MonJsObject
    {
        private readonly OdbcConnection _connection;
        private readonly OdbcDataReader _reader;

        public MonJurassicOdbcReader([Briretec.Mos.Core.Runtime.Annotations.NotNull] OdbcConnection connection, [Briretec.Mos.Core.Runtime.Annotations.NotNull] OdbcDataReader reader)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _reader = reader ?? throw new ArgumentNullException(nameof(reader));
        }

        public void Close()
        {
            // The reader is closed before the connection it reads from.
            _reader.Close();
            _connection.Close();
        }

        /// <summary>
        /// Must return true before the first row's values can be read; false means there are no
        /// more rows.
        /// </summary>
        public bool Read()
        {
            return _reader.Read();
        }

        public object GetValueByIndex(int ordinal)
        {
            return _reader.GetValue(ordinal);
        }

        public object GetValueByName(string fieldName)
        {
            // An unknown field name makes GetOrdinal throw instead of returning a value.
            var ordinal = _reader.GetOrdinal(fieldName);
            return _reader.GetValue(ordinal);
        }
    }
}
