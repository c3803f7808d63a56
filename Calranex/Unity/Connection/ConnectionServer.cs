using System;
using System.Windows.Forms;
using Calranex.Utility;
using IBM.Data.Informix;

namespace Calranex.Unity.Connection
{
    /// <summary>
    /// One Connection server the program is logged in to: the connection to its directory database
    /// and the database helper that every server call goes through.
    /// </summary>
    public class ConnectionServer
    {
        /// <summary>
        /// The port the server's directory database listens on.
        /// </summary>
        public const int DirectoryDatabasePort = 20532;
        public const string DirectoryDatabaseName = "dirdb";

        public string DatabaseServerName { get; private set; }
        public ConnectionAdoNetDatabaseFunctions DatabaseFunctions { get; private set; }
        public IfxConnection CxnDbConnection { get; private set; }
        public string PrimaryLocationObjectId { get; private set; }

        /// <summary>
        /// Opens the directory database of pServerName with the given login. On success the
        /// properties above are filled and true comes back; on a refusal pErrorMessage says why and
        /// the properties keep the server logged in to before, if any.
        /// </summary>
        public bool LoginDatabase(string pServerName, string pLogin, string pPassword, Form pInvokingForm, out string pErrorMessage)
        {
            pErrorMessage = "";
            var lConnection = new IfxConnection(string.Format("Host={0};Service={1};Database={2};User ID={3};Password={4}",
                pServerName, DirectoryDatabasePort, DirectoryDatabaseName, pLogin, pPassword));
            try
            {
                lConnection.Open();
            }
            catch (Exception ex)
            {
                lConnection.Dispose();
                pErrorMessage = ex.Message;
                Logger.Log("(error) logging in to server " + pServerName + " as " + pLogin + ":" + ex.Message);
                return false;
            }

            var lDatabaseFunctions = new ConnectionAdoNetDatabaseFunctions(lConnection, pLogin, pInvokingForm, pServerName);
            var lLocationObjectId = lDatabaseFunctions.GetSingleValueFromQuery("SELECT ObjectId FROM vw_Location WHERE IsPrimary=1");
            if (string.IsNullOrEmpty(lLocationObjectId))
            {
                lDatabaseFunctions.Dispose();
                pErrorMessage = "The server's primary location could not be read";
                return false;
            }
            lDatabaseFunctions.PrimaryLocationObjectId = lLocationObjectId;

            // The helper of the server logged in to before goes, and its connection with it.
            if (DatabaseFunctions != null) { DatabaseFunctions.Dispose(); }
            CxnDbConnection = lConnection;
            DatabaseFunctions = lDatabaseFunctions;
            DatabaseServerName = pServerName;
            PrimaryLocationObjectId = lLocationObjectId;
            Logger.Log("Logged in to server " + pServerName + " as " + pLogin);
            return true;
        }
    }
}
