/*
 * Stores, finds and deletes rows of a Tenants table through one OLE DB connection taken from the
 * settings database functions, and loads tenants into a WinForms ComboBox. Lookups go through
 * FillDataReader, which binds positional ? parameters and hands back an open reader that the
 * caller must dispose. GetCount runs a single scalar query. Writes (AddTenant through
 * AddSingleRowToAccessTable, and RemoveTenant) each wait up to five seconds for one shared lock,
 * so only one write runs at a time; reads take no lock.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Threading;


namespace PartitionManager
{
    public static class TenantDatabaseFunctions
    {
        /// <summary>
        /// Shared by every method; FillDataReader, GetCount, RemoveTenant and
        /// FillInDropDownWithTenants check that it is non-null and Open before touching the
        /// database.
        /// </summary>
        private static OleDbConnection _dbConnection = null;

        /// <summary>
        /// Write lock: RemoveTenant and AddSingleRowToAccessTable both take it with a 5000 ms
        /// timeout and release it in a finally block.
        /// </summary>
        private static object _lockObjectSingleAdd;
        /// <summary>
        /// Runs once, before the class is first used; a null settings connection throws here, which
        /// reaches the caller as a TypeInitializationException and leaves the class unusable.
        /// Otherwise the connection reference is stored at that moment, so a later reassignment of
        /// the settings property is not seen by this class.
        /// </summary>
        static TenantDatabaseFunctions()
        {
            _lockObjectSingleAdd = new object();

            if (Calranex.Utility.SettingsAccessDatabaseFunctions.OleDbConnection == null)
            {
                throw new Exception("Database connection is not valid in TenantDatabaseFunctions constructor");
            }
            _dbConnection = Calranex.Utility.SettingsAccessDatabaseFunctions.OleDbConnection;

        }

        public static bool GetTenantDetails(
                String pTenantObjectId,
                out String pMediaSwitchObjectId,
                out String pPartitionObjectId,
                out String pScheduleSetObjectId,
                out String pScheduleObjectId,
                out String pSearchSpaceObjectId,
                out String pDisplayName)
        {
            // Outputs start empty, so a caller gets empty strings, not nulls, when no row matches
            // or the query fails.
            pMediaSwitchObjectId = "";
            pPartitionObjectId = "";
            pSearchSpaceObjectId = "";
            pScheduleSetObjectId = "";
            pScheduleObjectId = "";
            pDisplayName = "";

            bool found = false;
            OleDbDataReader dataReader;

            // The ObjectId fills the single ? marker; the bool result is ignored because, with
            // pFailIfNoData false, every false return leaves the reader null, which is tested
            // below.
            FillDataReader("Select * FROM Tenants WHERE ObjectId=?", out dataReader, false, pTenantObjectId);

            if (dataReader == null)
            {
                return false;
            }

            // Only the first matching row is read; a DBNull column becomes an empty string through
            // ToString.
            if (dataReader.Read())
            {
     
                pMediaSwitchObjectId = dataReader["MediaSwitchObjectId"].ToString();
                pPartitionObjectId = dataReader["PartitionObjectId"].ToString();
                pSearchSpaceObjectId = dataReader["SearchSpaceObjectID"].ToString();
                pScheduleSetObjectId = dataReader["ScheduleSetObjectId"].ToString();
                pScheduleObjectId = dataReader["ScheduleObjectId"].ToString();
                pDisplayName = dataReader["DisplayName"].ToString();
                found=true;
            }

            // FillDataReader leaves the reader open for its caller, so it is disposed here.
            dataReader.Dispose();

            return found;
        }

        public static bool FindTenantByDisplayName(String pDisplayName, out String pTenantObjectId)
        {
            pTenantObjectId = "";
            bool found = false;

            String query = "Select ObjectId from Tenants WHERE DisplayName=?";

            OleDbDataReader dataReader;

            // A null name is sent as an empty string; if several tenants share the name, the first
            // row returned wins.
            FillDataReader(query, out dataReader, false, pDisplayName ?? "");

            if (dataReader == null)
            {
                return false;
            }

            if (dataReader.Read())
            {
                pTenantObjectId = dataReader[0].ToString();
                found = true;
            }
            dataReader.Dispose();
            return found;

        }

        /// <summary>
        /// Same pattern as FindTenantByDisplayName, matching on DomainName instead.
        /// </summary>
        public static bool FindTenantByDomainName(String pDomainName, out String pTenantObjectId)
        {
            pTenantObjectId = "";
            bool found = false;

            String query = "Select ObjectId from Tenants WHERE DomainName=?";

            OleDbDataReader dataReader;

            FillDataReader(query, out dataReader, false, pDomainName ?? "");

            if (dataReader == null)
            {
                return false;
            }

            if (dataReader.Read())
            {
                pTenantObjectId = dataReader[0].ToString();
                found = true;
            }

            dataReader.Dispose();
            return found;

        }

        /// <summary>
        /// Runs a parameterised query on the shared connection and returns true with an open reader
        /// in pDataReader, or false. Parameters are added unnamed in array order because OLE DB
        /// fills each ? marker by position, so pParams must follow the markers' order in pQuery.
        /// The command is disposed on return but the reader is not; callers dispose it. With
        /// pFailIfNoData set, an empty result returns false while the reader stays assigned.
        /// </summary>
        public static bool FillDataReader(String pQuery, out OleDbDataReader pDataReader,bool pFailIfNoData = false, params object[] pParams)
        {

            Calranex.Utility.Logger.Log(
                "[debug] Entering FillDataReader constructor in AccessDatabaseHelper.cs",
                true,
                false,
                false,
                true,
                false,
                false,
                false);

            // Set first so every return before execution leaves a null reader.
            pDataReader = null;

            if ((_dbConnection == null) || (_dbConnection.State != ConnectionState.Open))
            {
                Calranex.Utility.Logger.Log(
                    "(error) database connection in FillDataReader is not attached to an open database.",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                return false;
            }
            if (pQuery.Length == 0)
            {
                Calranex.Utility.Logger.Log(
                "(error) database connection in FillDataReader is not attached to an open database.",
                true,
                true,
                false,
                false,
                false,
                false,
                false);

                return false;

            }

            using (OleDbCommand dataCommand = new OleDbCommand())
            {
                dataCommand.Parameters.Clear();
                dataCommand.CommandType = System.Data.CommandType.Text;
                dataCommand.Connection = _dbConnection;


                dataCommand.CommandText = pQuery;
                // For a query ending "WHERE ObjectId=?" and one argument, exactly one parameter is
                // added and it fills that marker.
                foreach (Object p in pParams)
                {
                    dataCommand.Parameters.AddWithValue("", p);
                }

                // Only InvalidOperationException is caught here; other exception types from
                // ExecuteReader propagate to the caller.
                try
                {
                   pDataReader  =dataCommand.ExecuteReader();
                }
                catch (InvalidOperationException ex)
                {
                    Calranex.Utility.Logger.Log(
                    "(error) in FillDataReader on AccessDatabaseHelper.cs:" + ex.Message,
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);
                    return false;

                }


                if (pDataReader == null)
                {
                    Calranex.Utility.Logger.Log(
                    "(warning) empty data reader created in FillDataReader on ConnectionOBECDatabaseFunctions for query=" + pQuery,
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                    return false;
                }


                // HasRows tests for data without consuming a row, so the caller's first Read still
                // returns the first row.
                if (pFailIfNoData)
                {
                    if (!pDataReader.HasRows)
                    {
                        return false;
                    }
                }

                return true; 
            }

        }

        /// <summary>
        /// Runs a parameterless query whose first column of the first row must be an Int32, such as
        /// a count query; pCount stays 0 on every failure path.
        /// </summary>
        public static bool GetCount(String pCountQuery, out Int32 pCount)
        {
            Calranex.Utility.Logger.Log(
                "[debug] Entering GetCount constructor in AccessDatabaseHelper.cs",
                true,
                false,
                false,
                true,
                false,
                false,
                false);


            pCount = 0;

            if ((_dbConnection == null) || (_dbConnection.State != ConnectionState.Open))
            {
                Calranex.Utility.Logger.Log(
                    "(error) database connection in GetCount is not attached to an open database.",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                return false;
            }
            if (pCountQuery.Length == 0)
            {
                Calranex.Utility.Logger.Log(
                "(error) database connection in GetCount is not attached to an open database.",
                true,
                true,
                false,
                false,
                false,
                false,
                false);

                return false;

            }

            using (OleDbCommand dataCommand = new OleDbCommand())
            {
                dataCommand.Parameters.Clear();
                dataCommand.CommandType = System.Data.CommandType.Text;
                dataCommand.Connection = _dbConnection;


                dataCommand.CommandText = pCountQuery;

                try
                {
                    // The unboxing cast needs the scalar to be exactly an Int32; a null result or
                    // another numeric type throws and is caught below, returning false.
                    pCount = (Int32)dataCommand.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    Calranex.Utility.Logger.Log(
                    "(error) in GetCount on AccessDatabaseHelper.cs:" + ex.Message,
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false); 

                    return false;
                }
                return true;

            }
        }

        /// <summary>
        /// Deletes the Tenants row with the given ObjectId; returns true even when no row matched,
        /// because the affected-row count is not checked.
        /// </summary>
        public static bool RemoveTenant(String pTenantObjectId)
        {
                if ((_dbConnection == null) || (_dbConnection.State != ConnectionState.Open))
                {
                    Calranex.Utility.Logger.Log(
                    "(error) database connection in RemoveTenant is not attached to an open database.",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                    return false;
                }

                // Shares the write lock with AddSingleRowToAccessTable; if it is not obtained
                // within 5000 ms the delete is skipped and false returned.
                if (!Monitor.TryEnter(_lockObjectSingleAdd, 5000))
                {
                    Calranex.Utility.Logger.Log(
                    "(error) Could not get lock to update Access MDB file in RemoveTenant on TenantDatabaseFunctions.cs",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                    return false;

                }
                using (OleDbCommand dataCommand = new OleDbCommand())
                {           
                    dataCommand.Connection = _dbConnection;
                    dataCommand.CommandType = System.Data.CommandType.Text;
                    dataCommand.CommandText = "DELETE FROM Tenants " +
                                       "WHERE ObjectId=?";
                    // A null id is sent as an empty string.
                    dataCommand.Parameters.AddWithValue("", pTenantObjectId ?? "");

                    // The finally releases the lock on both the success path and the catch path.
                    try {
                        dataCommand.ExecuteNonQuery();
                    } catch(Exception ex) {

                        Calranex.Utility.Logger.Log(
                    string.Format("(error) deleting tenant in RemoveTenant on TenantDatabaseFunctions. ObjectId={0}\nError={1}",pTenantObjectId,ex.Message),
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                        // Stops in an attached debugger so the failure can be inspected; without a
                        // debugger this is skipped.
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        return false;
                    }
                    finally
                    {

                        Monitor.Exit(_lockObjectSingleAdd);
                    }
                 }

                 return true;

        }

        /// <summary>
        /// Inserts a tenant row whose ObjectId is a new GUID string and returns that id through
        /// pTenantObjectId. The id is generated before the insert, so it holds a GUID even when
        /// false is returned.
        /// </summary>
        public static bool AddTenant(String pServerName, String pDisplayName, String pDomainName,
            String pPartitionObjectId, String pSearchSpaceObjectId, String pMediaSwitchObjectId,
            String pScheduleSetObjectId, String pScheduleObjectId, out String pTenantObjectId)

        {

            Int32 result;
            pTenantObjectId = Guid.NewGuid().ToString();

            // Values follow the column list's order, which differs from this method's parameter
            // order (media switch before partition); the callee appends one ? marker per value.
            result = (AddSingleRowToAccessTable(
                "INSERT INTO Tenants (ConnectionServerName, ObjectId, DisplayName, DomainName, MediaSwitchObjectId, PartitionObjectId, SearchSpaceObjectId, ScheduleSetObjectId, ScheduleObjectId)",
                pServerName, pTenantObjectId, pDisplayName, pDomainName, pMediaSwitchObjectId, pPartitionObjectId, pSearchSpaceObjectId, pScheduleSetObjectId, pScheduleObjectId));

            // The callee returns 0 for every failure and the new identity on success, so anything
            // below 1 counts as failed.
            if (result < 1)
            {

                Calranex.Utility.Logger.Log(
                             "Error inserting the tenant into Access database",
                             true,
                             true,
                             false,
                             false,
                             true,
                             false,
                             false);
                return false;

            }
            else
            {
                return true;
            }

        }

        public static int AddSingleRowToAccessTable(String pInsertQueryString, params Object[] pParams)
        {
            Calranex.Utility.Logger.Log(
                 "[debug] Entering AddSingleRowToAccessTable constructor in AccessDatabaseHelper.cs",
                 true,
                 false,
                 false,
                 true,
                 false,
                 false,
                 false);


            String parameterMarkers = "";
            String commandText = "";

            if(String.IsNullOrEmpty(pInsertQueryString))
            {
            Calranex.Utility.Logger.Log("(error) empty query string passed to AddSingleRowToAccessTable on TenantDatabaseFunctions.",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);
            return 0;
            
            }

            if ((pParams == null) || (pParams.Length == 0))
            {
            Calranex.Utility.Logger.Log("(error) empty set of parameters passed to AddSingleRowToAccessTable on TenantDatabaseFunctions.",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);
            return 0;             
            }
           
            if (!Monitor.TryEnter(_lockObjectSingleAdd, 5000))
            {
                Calranex.Utility.Logger.Log("(error) Could not get lock to update Access MDB file in AddSingleRowToAccessTable on TenantDatabaseFunctions",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                return 0;

            }

            using (OleDbCommand dataCommand = new OleDbCommand())
            {

                // With the nine values AddTenant passes, this builds "?,?,?,?,?,?,?,?,?," and
                // TrimEnd drops the last comma, giving "VALUES (?,?,?,?,?,?,?,?,?)".
                foreach (Object p in pParams)
                {
                    dataCommand.Parameters.AddWithValue("", p);
                    parameterMarkers += "?,";
                }

                parameterMarkers = parameterMarkers.TrimEnd(',');
                commandText = String.Format("{0} VALUES ({1})", pInsertQueryString, parameterMarkers);
                dataCommand.Connection = _dbConnection;
                dataCommand.CommandType = System.Data.CommandType.Text;
                dataCommand.CommandText = commandText;

                OleDbDataReader dataReader = null;

                try
                {
                    // The insert and the identity read run on one connection while the lock is
                    // held, so @@IDENTITY is not replaced by another write made through this class
                    // in between.
                    dataCommand.ExecuteNonQuery();

                    // The identity query has no markers, so the insert's parameters are removed
                    // before reusing the command.
                    dataCommand.Parameters.Clear();
                    dataCommand.CommandText = "SELECT @@IDENTITY";
                    dataReader = dataCommand.ExecuteReader();

                    if ((dataReader != null) && (dataReader.HasRows))
                    {
                        dataReader.Read();
                        // Returning inside try still runs the finally, which disposes the reader
                        // and releases the lock; GetInt32 throws if the identity is not an Int32,
                        // and the catch then returns 0.
                        return dataReader.GetInt32(0);
                    }

                }
                catch (Exception ex)
                {
                    Calranex.Utility.Logger.Log(
                    string.Format("(error) adding row in AddSingleRowToAcessTable on TenantDatabaseFunctions. Query={0}\nError={1}", commandText, ex.Message),
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                    return 0;
                }
                finally
                {
                    if (dataReader != null)
                    {
                        dataReader.Dispose();
                    }

                    Monitor.Exit(_lockObjectSingleAdd);
                
                }
            }

            // Reached when the identity query returns no row.
            return 0;
        }

     
        /// <summary>
        /// Fills the ComboBox with the tenants of the current connection server, each item a
        /// TenantObject showing its display name, and selects the first one. On a failed query the
        /// existing items are left as they were.
        /// </summary>
        public static void FillInDropDownWithTenants(System.Windows.Forms.ComboBox pComboBoxControl)
        {
            if (pComboBoxControl == null)
            {
                Calranex.Utility.Logger.Log(
                    "(error) null parameter passed for pComboBoxControl in FillInDropDownWithTenants on SettingsAccessDatabaseFunctions",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);
                return;
            }

            if ((_dbConnection == null) || (_dbConnection.State != ConnectionState.Open))
            {
                Calranex.Utility.Logger.Log(
                    "(error) database connection in FillInDropDownWithTenants is not attached to an open database.",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                return;

            }

            String query = "SELECT DisplayName, ObjectId FROM Tenants WHERE ConnectionServerName=?";

            OleDbDataReader dataReader;

            // Matches GlobalItems.CurrentConnectionServer.DatabaseServerName against the
            // ConnectionServerName column, which AddTenant fills from pServerName.
            if (!FillDataReader(query, out dataReader, false,GlobalItems.CurrentConnectionServer.DatabaseServerName))
            {

                Calranex.Utility.Logger.Log(
                    "(error) failed to find tenant info in FillDropDownWithTenants.",
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false);

                return;


            }

            // Cleared only after the query succeeded; with no rows the box ends up empty and
            // nothing is selected.
            pComboBoxControl.Items.Clear();

            if ((dataReader != null) && (dataReader.HasRows))
            {

                while (dataReader.Read())
                {
                    TenantObject tenant = new TenantObject(dataReader["DisplayName"].ToString(), dataReader["ObjectID"].ToString());
                    pComboBoxControl.Items.Add(tenant);

                }
                // Index 0 exists because HasRows meant at least one item was added in the loop.
                pComboBoxControl.SelectedIndex = 0;
            }

            if (dataReader != null)
            {
                dataReader.Dispose();
            }


        }
        /// <summary>
        /// ComboBox item pairing a tenant's display name with its ObjectId; ToString supplies the
        /// text the ComboBox shows, and GetIdFromCurrentComboBoxItem reads ObjectId back.
        /// </summary>
        private class TenantObject
        {
            private String DisplayName { get; set; }
            public String ObjectId { get; private set; }

            public TenantObject(String pDisplayName, String pObjectId)
            {
                DisplayName = pDisplayName;
                ObjectId = pObjectId;
            }
            public override String ToString()
            {
                return DisplayName;
            }

        }
        /// <summary>
        /// Returns the ObjectId of the selected tenant in a ComboBox filled by
        /// FillInDropDownWithTenants, or an empty string when the box is null, has no items, has no
        /// selection or holds an item of another type.
        /// </summary>
        public static String GetIdFromCurrentComboBoxItem(System.Windows.Forms.ComboBox pComboBox)
        {

            if (pComboBox == null)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }


                Calranex.Utility.Logger.Log(
                    "(error) NULL reference for ComboBox passed to GetIDFromCurrentComboBoxItem on TenantDatabaseFunctions",
                    true,
                    true,
                    false,
                    false,
                    true,
                    false,
                    false);
                return "";

            }
            if (pComboBox.Items.Count < 1)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }

                Calranex.Utility.Logger.Log(
                    "(error) Empty ComboBox passed to GetIDFromCurrentComboBoxItem on TenantDatabaseFunctions",
                      true,
                      true,
                      false,
                      false,
                      true,
                      false,
                      false); 

                return "";

            }



            // The as cast yields null both for no selection and for a non-TenantObject item;
            // TenantObject is private, so only items added by this class match.
            TenantObject tenant = pComboBox.SelectedItem as TenantObject;

            if (tenant == null)
            {


                Calranex.Utility.Logger.Log(
                    "(error) pulling ObjectId from the currently selected item from ComboBox: " + pComboBox.Name + " in GetIDFromCurrentComboBoxItem on TenantDatabaseFunctions",
                      true,
                      true,
                      false,
                      false,
                      false,
                      false,
                      false);

                return "";
            }
            return tenant.ObjectId;

        }

    }
}
