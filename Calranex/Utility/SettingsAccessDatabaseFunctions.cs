using System;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace Calranex.Utility
{
    /// <summary>
    /// The program's own settings database, an Access file, opened once at start and shared by
    /// every caller through OleDbConnection.
    /// </summary>
    public static class SettingsAccessDatabaseFunctions
    {
        public static OleDbConnection OleDbConnection { get; private set; }

        /// <summary>
        /// Opens the settings file. A file that does not exist yet is made from the SQL in
        /// pSchemaFileName. Returns true when the database is open.
        /// </summary>
        public static bool OpenDatabase(string pDatabaseFileName, string pSchemaFileName)
        {
            if (OleDbConnection != null && OleDbConnection.State == ConnectionState.Open) { return true; }

            bool lIsNew = !File.Exists(pDatabaseFileName);
            try
            {
                // A database closed before opens again on the same connection, which its callers hold.
                OleDbConnection = OleDbConnection ?? new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + pDatabaseFileName);
                OleDbConnection.Open();
                if (lIsNew)
                {
                    using (var lCommand = new OleDbCommand { Connection = OleDbConnection, CommandText = File.ReadAllText(pSchemaFileName) })
                    {
                        lCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("(error) opening settings database " + pDatabaseFileName + " in OpenDatabase on SettingsAccessDatabaseFunctions:" + ex.Message, true, true, false, false, true);
                CloseDatabase();
                if (lIsNew) { File.Delete(pDatabaseFileName); }
                return false;
            }
            return true;
        }

        public static void CloseDatabase()
        {
            if (OleDbConnection != null) { OleDbConnection.Close(); }
        }
    }
}
