// Stand-in for IBM.Data.Informix.IfxConnection (IBM's Informix .NET provider, which no registry
// serves). It opens an Npgsql connection to the stand-in directory database in
// stubs/connection-server; every command on it runs through IfxCommand, which turns the Informix
// dialect the program writes into PostgreSQL.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace IBM.Data.Informix
{
    public sealed class IfxConnection : IDisposable
    {
        internal readonly NpgsqlConnection Inner;

        /// <summary>
        /// Takes an Informix connection string: Host, Service (the port), Database, User ID (or UID)
        /// and Password (or PWD).
        /// </summary>
        public IfxConnection(string pConnectionString)
        {
            var lGiven = new DbConnectionStringBuilder { ConnectionString = pConnectionString };
            var lNpgsql = new NpgsqlConnectionStringBuilder { Pooling = false };
            foreach (string lKey in lGiven.Keys)
            {
                var lValue = lGiven[lKey].ToString();
                switch (lKey.ToLowerInvariant())
                {
                    case "host": lNpgsql.Host = lValue; break;
                    case "service": lNpgsql.Port = int.Parse(lValue); break;
                    case "database": lNpgsql.Database = lValue; break;
                    case "uid":
                    case "user id": lNpgsql.Username = lValue; break;
                    case "pwd":
                    case "password": lNpgsql.Password = lValue; break;
                }
            }
            Inner = new NpgsqlConnection(lNpgsql.ConnectionString);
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

        public IfxCommand CreateCommand()
        {
            return new IfxCommand("", this);
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
