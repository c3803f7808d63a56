// Stand-in for System.Data.OleDb.OleDbConnection with the Jet provider (the Access settings file),
// which Mono does not implement: the members the program calls, handing on to Mono.Data.Sqlite.
// Compiled into the program, where it wins over Mono's own OleDb types. The file named by the Jet
// connection string's Data Source is an SQLite file.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public OleDbConnection(string pConnectionString)
        {
            var lGiven = new DbConnectionStringBuilder { ConnectionString = pConnectionString };
            Inner = new SqliteConnection("Data Source=" + lGiven["Data Source"] + ";Version=3");
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
