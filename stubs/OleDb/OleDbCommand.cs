// Stand-in for System.Data.OleDb's OleDbCommand, its parameter collection and OleDbDataReader with
// the Jet provider (the Access settings file), which Mono does not implement: the members the
// program calls, handing on to Mono.Data.Sqlite. Jet's ways the program relies on: ? markers bind
// by position, SELECT @@IDENTITY gives the last AutoNumber, and whole numbers come back as Int32.
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : IDisposable
    {
        public OleDbCommand()
        {
            CommandText = "";
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }
        /// <summary>
        /// This stub stores CommandType and never reads it, so every command runs as plain SQL
        /// text; the real OleDbCommand acts on StoredProcedure and TableDirect.
        /// </summary>
        public CommandType CommandType { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (var lCommand = ToSqliteCommand())
            {
                return lCommand.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar()
        {
            using (var lCommand = ToSqliteCommand())
            {
                return ToJetValue(lCommand.ExecuteScalar());
            }
        }

        public OleDbDataReader ExecuteReader()
        {
            using (var lCommand = ToSqliteCommand())
            {
                return new OleDbDataReader(lCommand.ExecuteReader());
            }
        }

        private SqliteCommand ToSqliteCommand()
        {
            var lText = CommandText.Trim().Equals("SELECT @@IDENTITY", StringComparison.OrdinalIgnoreCase)
                ? "SELECT last_insert_rowid()"
                : CommandText;
            var lCommand = new SqliteCommand(lText, Connection.Inner);
            foreach (var lValue in Parameters.Values)
            {
                lCommand.Parameters.Add(new SqliteParameter { Value = lValue ?? DBNull.Value });
            }
            return lCommand;
        }

        internal static object ToJetValue(object pValue)
        {
            if (pValue is long && (long)pValue >= int.MinValue && (long)pValue <= int.MaxValue)
            {
                return (int)(long)pValue;
            }
            return pValue;
        }

        public void Dispose()
        {
        }
    }

    public sealed class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        public void AddWithValue(string pParameterName, object pValue)
        {
            Values.Add(pValue);
        }

        public void Clear()
        {
            Values.Clear();
        }
    }

    public sealed class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader _reader;

        internal OleDbDataReader(SqliteDataReader pReader)
        {
            _reader = pReader;
        }

        public bool HasRows
        {
            get { return _reader.HasRows; }
        }

        public object this[string pColumnName]
        {
            get { return OleDbCommand.ToJetValue(_reader[pColumnName]); }
        }

        public object this[int pColumnIndex]
        {
            get { return OleDbCommand.ToJetValue(_reader[pColumnIndex]); }
        }

        public bool Read()
        {
            return _reader.Read();
        }

        /// <summary>
        /// This stub converts whatever the column holds with Convert.ToInt32; the real
        /// OleDbDataReader.GetInt32 throws InvalidCastException when the column is not a 32-bit
        /// integer.
        /// </summary>
        public int GetInt32(int pColumnIndex)
        {
            return Convert.ToInt32(_reader.GetValue(pColumnIndex));
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
