// Stand-in for IBM.Data.Informix's IfxCommand, IfxDataReader and IfxDataAdapter (IBM's Informix
// .NET provider, which no registry serves): only the members the program calls. Each command is
// turned from the Informix dialect into PostgreSQL and run through Npgsql on the connection's
// PostgreSQL session:
//   execute procedure NAME ( p=v,... )       -> SELECT * FROM NAME( p => v,... )
//   '...'::datetime year to fraction         -> '...'::timestamp
//   '...'::lvarchar                          -> '...'::text
//   ? markers                                -> positional parameters, sent untyped
//   SELECT FIRST n ...                       -> SELECT ... LIMIT n
// @name parameters pass as they are. A reader holds its rows in memory, so, as on Informix, an
// open reader does not block the next command on the same connection.
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace IBM.Data.Informix
{
    public sealed class IfxCommand : IDisposable
    {
        private static readonly Regex QuotedLiteral = new Regex("('(?:[^']|'')*')");
        private static readonly Regex ExecuteProcedure = new Regex(@"^\s*execute\s+procedure\s+", RegexOptions.IgnoreCase);
        private static readonly Regex SelectFirst = new Regex(@"^\s*select\s+first\s+(\d+)\s+", RegexOptions.IgnoreCase);
        private static readonly Regex DateTimeCast = new Regex(@"::\s*datetime\s+year\s+to\s+fraction(\s*\(\s*\d\s*\))?", RegexOptions.IgnoreCase);
        private static readonly Regex LVarCharCast = new Regex(@"::\s*lvarchar", RegexOptions.IgnoreCase);

        public IfxCommand()
        {
            CommandText = "";
            Parameters = new IfxParameterCollection();
        }

        public IfxCommand(string pCommandText, IfxConnection pConnection) : this()
        {
            CommandText = pCommandText;
            Connection = pConnection;
        }

        public string CommandText { get; set; }
        /// <summary>
        /// CommandType is stored but never read in this stub, so StoredProcedure does not change
        /// how CommandText runs, unlike the real provider, which honours it.
        /// </summary>
        public CommandType CommandType { get; set; }
        public IfxConnection Connection { get; set; }
        public IfxParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            lock (Connection.Inner)
            {
                using (var lCommand = ToNpgsqlCommand())
                {
                    return lCommand.ExecuteNonQuery();
                }
            }
        }

        public object ExecuteScalar()
        {
            lock (Connection.Inner)
            {
                using (var lCommand = ToNpgsqlCommand())
                {
                    return lCommand.ExecuteScalar();
                }
            }
        }

        public IfxDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        /// <summary>
        /// pBehavior is ignored in this stub, so flags such as CloseConnection or SingleRow have no
        /// effect, unlike a real ADO.NET provider, which honours them.
        /// </summary>
        public IfxDataReader ExecuteReader(CommandBehavior pBehavior)
        {
            var lRows = new DataTable();
            Fill(lRows);
            return new IfxDataReader(lRows);
        }

        internal void Fill(object pTarget)
        {
            lock (Connection.Inner)
            {
                using (var lCommand = ToNpgsqlCommand())
                using (var lAdapter = new NpgsqlDataAdapter(lCommand))
                {
                    if (pTarget is DataSet)
                    {
                        lAdapter.Fill((DataSet)pTarget);
                    }
                    else
                    {
                        lAdapter.Fill((DataTable)pTarget);
                    }
                }
            }
        }

        private NpgsqlCommand ToNpgsqlCommand()
        {
            var lCommand = new NpgsqlCommand(ToPostgres(CommandText), Connection.Inner);
            var lPosition = 0;
            foreach (IfxParameter lParameter in Parameters)
            {
                var lName = lParameter.ParameterName.Length == 0
                    ? "p" + (++lPosition)
                    : lParameter.ParameterName.TrimStart('@');
                // Every non-null value is sent as invariant-culture text, so a DateTime or decimal
                // reaches PostgreSQL as a string and the server infers its type from context. The
                // real provider sends each value with its own Informix type.
                var lValue = lParameter.Value == null || lParameter.Value == DBNull.Value
                    ? (object)DBNull.Value
                    : Convert.ToString(lParameter.Value, CultureInfo.InvariantCulture);
                lCommand.Parameters.Add(new NpgsqlParameter(lName, NpgsqlDbType.Unknown) { Value = lValue });
            }
            return lCommand;
        }

        internal static string ToPostgres(string pInformixSql)
        {
            var lSql = pInformixSql.Trim();
            var lIsProcedure = ExecuteProcedure.IsMatch(lSql);
            if (lIsProcedure)
            {
                lSql = ExecuteProcedure.Replace(lSql, "SELECT * FROM ");
            }

            var lLimit = "";
            var lFirst = SelectFirst.Match(lSql);
            if (lFirst.Success)
            {
                lSql = "SELECT " + lSql.Substring(lFirst.Length);
                lLimit = " LIMIT " + lFirst.Groups[1].Value;
            }

            // Odd pieces are quoted literals and stay as they are.
            var lPieces = QuotedLiteral.Split(lSql);
            var lResult = new StringBuilder();
            var lMarker = 0;
            for (var i = 0; i < lPieces.Length; i++)
            {
                var lPiece = lPieces[i];
                if (i % 2 == 0)
                {
                    lPiece = DateTimeCast.Replace(lPiece, "::timestamp");
                    lPiece = LVarCharCast.Replace(lPiece, "::text");
                    if (lIsProcedure)
                    {
                        lPiece = lPiece.Replace("=", " => ");
                    }
                    var lMarked = new StringBuilder();
                    foreach (var lChar in lPiece)
                    {
                        if (lChar == '?') { lMarked.Append("@p").Append(++lMarker); }
                        else { lMarked.Append(lChar); }
                    }
                    lPiece = lMarked.ToString();
                }
                lResult.Append(lPiece);
            }
            return lResult + lLimit;
        }

        public void Dispose()
        {
        }
    }

    public sealed class IfxDataReader
    {
        private readonly DataTable _rows;
        private int _current = -1;

        internal IfxDataReader(DataTable pRows)
        {
            _rows = pRows;
        }

        public bool HasRows
        {
            get { return _rows.Rows.Count > 0; }
        }

        /// <summary>
        /// Column names are matched without regard to case, as Informix does.
        /// </summary>
        public object this[string pColumnName]
        {
            get { return _rows.Rows[_current][pColumnName]; }
        }

        public object this[int pColumnIndex]
        {
            get { return _rows.Rows[_current][pColumnIndex]; }
        }

        public bool Read()
        {
            if (_current + 1 >= _rows.Rows.Count)
            {
                _current = _rows.Rows.Count;
                return false;
            }
            _current++;
            return true;
        }

        public void Close()
        {
            _rows.Dispose();
        }
    }

    public sealed class IfxDataAdapter : IDisposable
    {
        private readonly IfxCommand _command;

        public IfxDataAdapter(IfxCommand pSelectCommand)
        {
            _command = pSelectCommand;
        }

        public int Fill(DataSet pDataSet)
        {
            _command.Fill(pDataSet);
            return pDataSet.Tables.Count == 0 ? 0 : pDataSet.Tables[0].Rows.Count;
        }

        public int Fill(DataTable pDataTable)
        {
            _command.Fill(pDataTable);
            return pDataTable.Rows.Count;
        }

        public void Dispose()
        {
        }
    }
}
