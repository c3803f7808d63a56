/*
 * Exercises ConnectionAdoNetDatabaseFunctions, reached through ServerWorld.Helper, against the
 * directory database: building and running stored procedure calls, every query form, fills behind
 * the progress screen, directory lookups, descriptions of call actions, server settings, combo box
 * helpers and static text helpers. A procedure call is built in a set order: StartNewCommand, then
 * AddCommandParam once per argument, then GetProcString or ExecuteProc. Most tests read objects
 * from the shared world in ServerWorld.Shared.Value, whose names are made from lWorld.Name; tests
 * that need objects of their own make a TestTenant. The expected strings and values record how the
 * helper quotes, converts and omits values.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Calranex.Unity.Connection;
using Calranex.Utility;
using IBM.Data.Informix;
using Xunit;

namespace PartitionManager.Tests
{
    /// <summary>
    /// Run in sequence with the other Program tests: one test here closes the shared server
    /// connection and others change GlobalItems.
    /// </summary>
    [Collection("Program")]
    public class HelperTests
    {
        private static ConnectionAdoNetDatabaseFunctions Helper
        {
            get { return ServerWorld.Helper; }
        }

        [Fact]
        public void J14_GetProcStringGivesTheBuiltCall()
        {
            // A non-empty procedure name starts a command; the empty name at the end of this test
            // is refused.
            Assert.True(Helper.StartNewCommand("csp_Example"));
            Helper.AddCommandParam("pText", IfxType.VarChar, "O'Brien");
            // Empty text is left out of the built call altogether, as are the non-numeric "x" for
            // an Integer and the zero values whose fourth argument is true.
            Helper.AddCommandParam("pEmpty", IfxType.VarChar, "");
            // The text "null" becomes an unquoted NULL rather than the string 'null'.
            Helper.AddCommandParam("pNull", IfxType.Char, "null");
            // Numeric text is trimmed, so " 7 " is written as 7.
            Helper.AddCommandParam("pNumber", IfxType.SmallInt, " 7 ");
            Helper.AddCommandParam("pNotANumber", IfxType.Integer, "x");
            Helper.AddCommandParam("pZeroText", IfxType.Integer, "0", true);
            // Date text and DateTime values are both written quoted with a "::datetime year to
            // fraction" cast, the DateTime as yyyy-MM-dd HH:mm:ss.
            Helper.AddCommandParam("pDateText", IfxType.DateTime, "2026-01-02 03:04:05");
            Helper.AddCommandParam("pDate", IfxType.DateTime, new DateTime(2026, 2, 3, 4, 5, 6));
            // Boolean text turns into a number: "true" gives 1 and "no" gives 0, and the bool true
            // given for a SmallInt also gives 1.
            Helper.AddCommandParam("pFlagText", IfxType.Boolean, "true");
            Helper.AddCommandParam("pOtherFlagText", IfxType.Boolean, "no");
            Helper.AddCommandParam("pFlag", IfxType.SmallInt, true);
            Helper.AddCommandParam("pCount", IfxType.Integer, 12);
            Helper.AddCommandParam("pZero", IfxType.Integer, 0, true);
            // With a limit of 10, the value 5 is left out while 20 below is kept.
            Helper.AddCommandParam("pSmall", IfxType.BigInt, 5L, 10);
            Helper.AddCommandParam("pLarge", IfxType.BigInt, 20L, 10);
            // NVarChar text gets % escaped as \% and a ::lvarchar cast.
            Helper.AddCommandParam("pNote", IfxType.NVarChar, "50%");
            // The two audit parameters lead the argument list ahead of those added, and the
            // argument names are written unquoted.
            Assert.Equal("execute procedure csp_Example ( pAuditAlias='pmadmin',pAuditComponent='" + Logger.ApplicationName + "'," +
                "pText='O''Brien',pNull=NULL,pNumber=7,pDateText='2026-01-02 03:04:05'::datetime year to fraction," +
                "pDate='2026-02-03 04:05:06'::datetime year to fraction,pFlagText=1,pOtherFlagText=0,pFlag=1,pCount=12," +
                "pLarge=20,pNote='50\\%'::lvarchar)", Helper.GetProcString());
            Assert.False(Helper.StartNewCommand(""));
        }

        [Fact]
        public void J14_ExecuteProcRunsTheCallOnTheServer()
        {
            // The apostrophe tests quoting through a real call on the server; the Guid makes the
            // name unique on every run.
            var lName = "J14 O'Brien " + Guid.NewGuid();
            string lPartitionObjectId;
            Assert.True(Helper.StartNewCommand("csp_PartitionCreate"));
            Helper.AddCommandParam("pName", IfxType.VarChar, lName);
            // ExecuteProc hands back the new partition's object id, which is used below to find
            // and then delete it.
            Assert.True(Helper.ExecuteProc(out lPartitionObjectId).Successful);
            Assert.Equal(lName, ServerWorld.Value("SELECT Name FROM vw_Partition WHERE ObjectId=?", lPartitionObjectId));

            string lSwitchObjectId;
            Assert.True(Helper.StartNewCommand("csp_MediaSwitchCreate", false));
            Helper.AddCommandParam("pDisplayName", IfxType.VarChar, lName);
            // The named column, here pobjectid, is where the new object's id is read from.
            Assert.True(Helper.ExecuteProc(out lSwitchObjectId, "pobjectid").Successful);
            string lMissingColumn;
            Assert.True(Helper.StartNewCommand("csp_MediaSwitchCreate", false));
            Helper.AddCommandParam("pDisplayName", IfxType.VarChar, lName);
            // Naming a column the result does not have makes the call report failure.
            Assert.False(Helper.ExecuteProc(out lMissingColumn, "NoSuchColumn").Successful);
            Assert.Equal(lName, ServerWorld.Value("SELECT DisplayName FROM vw_MediaSwitch WHERE ObjectId=?", lSwitchObjectId));

            Assert.True(Helper.StartNewCommand("csp_PartitionDelete"));
            Helper.AddCommandParam("pObjectId", IfxType.Char, lPartitionObjectId);
            Assert.True(Helper.ExecuteProc().Successful);
            // A count of zero shows the delete went through.
            Assert.Equal(0, Helper.GetCount("SELECT COUNT(*) FROM vw_Partition WHERE ObjectId=?", lPartitionObjectId));
        }

        [Fact]
        public void J14_ServerErrorsComeBackInTheResult()
        {
            string lObjectId;
            Assert.True(Helper.StartNewCommand("csp_CallHandlerCreate"));
            Helper.AddCommandParam("pTemplateObjectId", IfxType.Char, "none");
            var lResult = Helper.ExecuteProc(out lObjectId);
            Assert.False(lResult.Successful);
            // ErrorDetails carries the server's own message text.
            Assert.Contains("call handler template none not found", lResult.ErrorDetails);
            // ToString starts with "Query=" and the built call, so a logged failure shows exactly
            // what was sent.
            Assert.StartsWith("Query=execute procedure csp_CallHandlerCreate ( pAuditAlias='pmadmin',", lResult.ToString());
            // On failure the out id is the empty string, not null.
            Assert.Equal("", lObjectId);

            Assert.True(Helper.StartNewCommand("csp_NoSuchProcedure"));
            lResult = Helper.ExecuteProc();
            Assert.False(lResult.Successful);
            // An unknown procedure fails the same way, with the server's error in ErrorDetails
            // instead of an exception.
            Assert.Contains("does not exist", lResult.ErrorDetails);
        }

        [Fact]
        public void J15_EachQueryFormReturnsTheRows()
        {
            var lWorld = ServerWorld.Shared.Value;
            var lPartition = lWorld.Tenant.PartitionObjectId;
            Assert.Equal(lWorld.Name + " Partition", Helper.GetSingleValueFromQuery("SELECT Name FROM vw_Partition WHERE ObjectId=?", false, "", lPartition));
            // With the flag true and no matching row, the given default "none" comes back.
            Assert.Equal("none", Helper.GetSingleValueFromQuery("SELECT Name FROM vw_Partition WHERE ObjectId=?", true, "none", "missing"));
            Assert.Equal(1, Helper.GetCount("SELECT COUNT(*) FROM vw_Partition WHERE ObjectId=?", lPartition));
            // ExecuteNonQuery returns the affected row count; the no-op update touches the one
            // partition row.
            Assert.Equal(1, Helper.ExecuteNonQuery("UPDATE vw_Partition SET Name=Name WHERE ObjectId=?", lPartition));

            IfxDataReader lReader;
            Assert.True(Helper.FillDataReader("SELECT Alias FROM vw_Subscriber WHERE PartitionObjectId=?", out lReader, false, lPartition).Successful);
            Assert.True(lReader.Read());
            // The column is asked for as "ALIAS" though selected as Alias, so the reader matches
            // column names regardless of case.
            Assert.Equal((lWorld.Name + "_User").ToLower(), lReader["ALIAS"]);
            Assert.False(lReader.Read());
            // The caller owns the reader and closes it before the next fill.
            lReader.Close();
            // With the flag true, a query that finds no rows is reported as a failure; the same
            // holds for the data set fill below.
            Assert.False(Helper.FillDataReader("SELECT Alias FROM vw_Subscriber WHERE PartitionObjectId=?", out lReader, true, "missing").Successful);

            DataSet lDataSet;
            Assert.True(Helper.FillDataSetBlocking("SELECT Name FROM vw_Partition WHERE ObjectId=?", out lDataSet, true, lPartition).Successful);
            Assert.Single(lDataSet.Tables[0].Rows);
            Assert.False(Helper.FillDataSetBlocking("SELECT Name FROM vw_Partition WHERE ObjectId=?", out lDataSet, true, "missing").Successful);

            DataTable lTable;
            // The two ? markers are bound in order: the partition id, then 1.
            Assert.True(Helper.FillDataTableBlocking("SELECT Name FROM vw_Partition WHERE ObjectId=? AND 1=?", out lTable, true, lPartition, 1).Successful);
            Assert.Single(lTable.Rows);
            var lError = Helper.FillDataTableBlocking("SELECT Nothing FROM vw_Partition", out lTable);
            Assert.False(lError.Successful);
            // The server's error text names the unknown column in lowercase, and it comes back in
            // ErrorDetails.
            Assert.Contains("nothing", lError.ErrorDetails);

            // TabID is looked up by the table name in lowercase, as SysColumns holds it.
            var lTableId = ServerWorld.Value("SELECT FIRST 1 TabID FROM SysColumns WHERE TabName=?", "vw_partition");
            Assert.True(Helper.FillDataSetSortedColumnNamesBlocking("vw_Partition", lTableId, out lDataSet, true).Successful);
            // The column names come back lowercased, in this order.
            Assert.Equal(new[] { "objectid", "locationobjectid", "name" }, lDataSet.Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.InRange(lDataSet.Tables[0].Rows.Count, 1, 100);
            // A table id of "0" matches no table, so the fill fails.
            Assert.False(Helper.FillDataSetSortedColumnNamesBlocking("vw_Partition", "0", out lDataSet, false).Successful);
        }

        [Fact]
        public void J15_AClosedConnectionIsReopenedByTheNextCall()
        {
            // Closing the shared connection under the helper tests that the next query reopens it
            // rather than failing.
            GlobalItems.CurrentConnectionServer.CxnDbConnection.Close();
            Assert.Equal(ConnectionState.Closed, Helper.GetIfxConnectionStatus());
            Assert.Equal(1, Helper.GetCount("SELECT COUNT(*) FROM vw_Location WHERE IsPrimary=1"));
            Assert.Equal(ConnectionState.Open, Helper.GetIfxConnectionStatus());
        }

        [Fact]
        public void J16_BackgroundFillsReturnTheirDataBehindTheProgressScreen()
        {
            var lTableId = ServerWorld.Value("SELECT FIRST 1 TabID FROM SysColumns WHERE TabName=?", "vw_location");
            TestUi.Run(() =>
            {
                // Twice over, as the one progress screen serves every fill.
                for (var i = 0; i < 2; i++)
                {
                    DataTable lTable;
                    Assert.True(Helper.FillTableBackground("SELECT IsPrimary FROM vw_Location", out lTable).Successful);
                    // IsPrimary comes back as a short; the COUNT(*) below comes back as a long.
                    Assert.Equal((short)1, lTable.Rows[0][0]);
                    DataSet lDataSet;
                    Assert.True(Helper.FillDataSetBackground("SELECT COUNT(*) FROM vw_Location WHERE IsPrimary=1", out lDataSet).Successful);
                    Assert.Equal(1L, lDataSet.Tables[0].Rows[0][0]);
                    // The background sorted-column fill returns a plain bool; a table id of "x"
                    // gives false.
                    Assert.False(Helper.FillDataSetSortedColumnNamesBackground("vw_Location", "x", out lDataSet));
                    Assert.True(Helper.FillDataSetSortedColumnNamesBackground("vw_Location", lTableId, out lDataSet));
                    Assert.Equal("objectid", lDataSet.Tables[0].Columns[0].ColumnName);
                }
                TestUi.TakeMessages();
            });
        }

        [Fact]
        public void J16_CancelOnTheProgressScreenStopsWaiting()
        {
            TestUi.Run(() =>
            {
                // After 300 ms the timer presses Cancel on the visible progress screen while a
                // fill is waiting. Single requires exactly one visible splash at that moment.
                var lTimer = new System.Windows.Forms.Timer { Interval = 300 };
                lTimer.Tick += (s, e) =>
                {
                    lTimer.Stop();
                    var lSplash = Application.OpenForms.OfType<FrmSplashScreen>().Single(f => f.Visible);
                    TestUi.Find<Button>(lSplash, "buttonCancel").PerformClick();
                };
                lTimer.Start();
                DataTable lTable;
                // This quick fill finishes well before the timer fires, so it succeeds.
                Assert.True(Helper.FillTableBackground("SELECT 1 AS One", out lTable).Successful);
                var lClock = Stopwatch.StartNew();
                // The timer cancels this two-second sleep, so the fill gives up and returns false
                // before the query ends.
                Assert.False(Helper.FillTableBackground("SELECT pg_sleep(2)", out lTable).Successful);
                Assert.True(lClock.Elapsed < TimeSpan.FromSeconds(2));
                // After a cancel the out table is empty, not null.
                Assert.Empty(lTable.Rows);
                // The abandoned fetch ends on its own, leaving the next one its own rows.
                Assert.True(Helper.FillTableBackground("SELECT 2 AS Two", out lTable).Successful);
                // The literal 2 comes back as an int.
                Assert.Equal(2, lTable.Rows[0][0]);
            });
        }

        [Fact]
        public void J17_FindsDirectoryObjectsByAliasNameAndExtension()
        {
            var lWorld = ServerWorld.Shared.Value;
            var lName = lWorld.Name.ToUpper();
            int lCount;
            string lObjectId, lDescription;
            // The alias is given in uppercase and still matches, with a count of 1.
            Assert.True(Helper.FindUserByAliasOrExtension(lName + "_USER", "", false, out lCount, out lObjectId, out lDescription));
            Assert.Equal(lWorld.UserObjectId, lObjectId);
            Assert.Equal(1, lCount);
            Assert.True(Helper.FindUserByAliasOrExtension("", lWorld.UserExtension, true, out lCount, out lObjectId, out lDescription));
            Assert.True(Helper.FindUserByAliasOrExtension(lName + "_USER", lWorld.UserExtension, false, out lCount, out lObjectId, out lDescription));
            // The alias matches but the extension does not, and the result is false: when both are
            // given, one object must match both.
            Assert.False(Helper.FindUserByAliasOrExtension(lName + "_USER", "0", false, out lCount, out lObjectId, out lDescription));
            Assert.Equal("No matches found", lDescription);

            Assert.True(Helper.FindHandlerByNameOrExtension(lName + " HANDLER", "", out lCount, out lObjectId, out lDescription));
            Assert.Equal(lWorld.CallHandlerObjectId, lObjectId);
            Assert.True(Helper.FindHandlerByNameOrExtension("", lWorld.CallHandlerExtension, out lCount, out lObjectId, out lDescription));
            Assert.True(Helper.FindHandlerByNameOrExtension(lName + " HANDLER", lWorld.CallHandlerExtension, out lCount, out lObjectId, out lDescription));
            // A user's primary call handler is not found as a call handler.
            Assert.False(Helper.FindHandlerByNameOrExtension(lName + " USER", "", out lCount, out lObjectId, out lDescription));
            Assert.True(Helper.FindInterviewHandlerByNameOrExtension(lName + " INTERVIEWER", lWorld.InterviewerExtension, out lCount, out lObjectId, out lDescription));
            Assert.Equal(lWorld.InterviewerObjectId, lObjectId);
            Assert.True(Helper.FindInterviewHandlerByNameOrExtension("", lWorld.InterviewerExtension, out lCount, out lObjectId, out lDescription));
            Assert.True(Helper.FindNameLookupHandlerByNameOrExtension(lName + " DIRECTORY", "", out lCount, out lObjectId, out lDescription));
            Assert.Equal(lWorld.DirectoryHandlerObjectId, lObjectId);
            Assert.True(Helper.FindNameLookupHandlerByNameOrExtension("", lWorld.DirectoryHandlerExtension, out lCount, out lObjectId, out lDescription));

            // With the last argument true, the description reads "Distribution List with alias="
            // and the lowercased alias.
            Assert.True(Helper.FindDistributionListByAliasNameOrExtension(lName + "_LIST", lName + " LIST", lWorld.ListExtension, out lCount, out lObjectId, out lDescription, true));
            Assert.Equal(lWorld.ListObjectId, lObjectId);
            Assert.Equal("Distribution List with alias=" + lWorld.Name.ToLower() + "_list", lDescription);
            Assert.True(Helper.FindDistributionListByAliasNameOrExtension("", lName + " LIST", lWorld.ListExtension, out lCount, out lObjectId, out lDescription));
            Assert.True(Helper.FindDistributionListByAliasNameOrExtension(lName + "_LIST", "", lWorld.ListExtension, out lCount, out lObjectId, out lDescription));
            Assert.True(Helper.FindDistributionListByAliasNameOrExtension("", "", lWorld.ListExtension, out lCount, out lObjectId, out lDescription));
            // The alias matches but the name does not, so the list is not found.
            Assert.False(Helper.FindDistributionListByAliasNameOrExtension(lName + "_LIST", lName + " OTHER", "", out lCount, out lObjectId, out lDescription));

            string lPrimaryCallHandler, lAlias, lExtension, lFirstName, lLastName, lDisplayName, lLocationObjectId;
            Assert.True(Helper.FetchUserInfoByAliasOrExtension("", lWorld.UserExtension, true, out lCount, out lObjectId, out lPrimaryCallHandler,
                out lAlias, out lExtension, out lFirstName, out lLastName, out lDisplayName, out lLocationObjectId));
            // The out values are compared in the order FetchUserInfoByAliasOrExtension hands them
            // back; the user sits at the primary location.
            Assert.Equal(new[] { lWorld.UserObjectId, lWorld.Name.ToLower() + "_user", lWorld.UserExtension, "First", "Last", lWorld.Name + " User", Helper.PrimaryLocationObjectId },
                new[] { lObjectId, lAlias, lExtension, lFirstName, lLastName, lDisplayName, lLocationObjectId });
            Assert.Equal(ServerWorld.Value("SELECT CallHandlerObjectId FROM vw_Subscriber WHERE ObjectId=?", lObjectId), lPrimaryCallHandler);

            Assert.Equal(lWorld.UserExtension, Helper.GetPrimaryDtmfAccessId(lWorld.UserObjectId));
            Assert.Equal(lWorld.CallHandlerExtension, Helper.GetPrimaryDtmfAccessId(lWorld.CallHandlerObjectId));
            string lListObjectId;
            // A new list with no extension, which the two inserts below then give two extensions.
            Assert.True(GlobalItems.ServerDatabaseFunctions.AddDistributionList("", lName + " ALTERNATE", lName + "_ALTERNATE", "", out lListObjectId));
            const string lAddExtension = "INSERT INTO vw_DTMFAccessID (DTMFAccessID, IDIndex, Parent_DistributionListObjectID) VALUES (?, ?, ?)";
            Helper.ExecuteNonQuery(lAddExtension, "7001", 1, lListObjectId);
            Helper.ExecuteNonQuery(lAddExtension, "7000", 0, lListObjectId);
            // "7000", inserted second with IDIndex 0, is returned over "7001" with IDIndex 1, so
            // the primary extension is the one at IDIndex 0, not the one added first.
            Assert.Equal("7000", Helper.GetPrimaryDtmfAccessId(lListObjectId));
            Assert.Equal(lWorld.Name.ToLower() + "_user", Helper.GetAliasOfObject(lWorld.UserObjectId));
            Assert.Contains("MailboxDb1", Helper.GetMailstoresList());
        }

        [Fact]
        public void J17_TwoMatchesGiveFalseAndCountTwo()
        {
            var lFirst = new TestTenant();
            var lSecond = new TestTenant();
            var lName = "Twin " + lFirst.DisplayName;
            string lObjectId, lDescription;
            Assert.True(GlobalItems.ServerDatabaseFunctions.AddCallHandler(lFirst.HandlerTemplateObjectId, lName, "", out lObjectId));
            Assert.True(GlobalItems.ServerDatabaseFunctions.AddCallHandler(lSecond.HandlerTemplateObjectId, lName, "", out lObjectId));
            int lCount;
            // Two handlers with the same name in different tenants both match, so the name search
            // spans partitions.
            Assert.False(Helper.FindHandlerByNameOrExtension(lName, "", out lCount, out lObjectId, out lDescription));
            // Several matches give false, with the count set to how many matched.
            Assert.Equal(2, lCount);
            Assert.Equal("Multiple handlers match name and extension", lDescription);
        }

        [Fact]
        public async Task J18_ATakenExtensionIsDescribedAsItsHolder()
        {
            var lWorld = ServerWorld.Shared.Value;
            var lPartition = lWorld.Tenant.PartitionObjectId;
            string lDescription;
            Assert.True(Helper.ExtensionExists(lWorld.UserExtension, lPartition, out lDescription));
            // A taken extension is described as "[kind] display name x extension", with each
            // kind's label spelled as the program spells it.
            Assert.Equal("[User] " + lWorld.Name + " User x " + lWorld.UserExtension, lDescription);
            Assert.True(Helper.ExtensionExists(lWorld.CallHandlerExtension, lPartition, out lDescription));
            Assert.Equal("[Call Hanlder] " + lWorld.Name + " Handler x " + lWorld.CallHandlerExtension, lDescription);
            Assert.True(Helper.ExtensionExists(lWorld.InterviewerExtension, lPartition, out lDescription));
            Assert.Equal("[Interview Hanlder] " + lWorld.Name + " Interviewer x " + lWorld.InterviewerExtension, lDescription);
            Assert.True(Helper.ExtensionExists(lWorld.DirectoryHandlerExtension, lPartition, out lDescription));
            Assert.Equal("[Name Lookup Hanlder] " + lWorld.Name + " Directory x " + lWorld.DirectoryHandlerExtension, lDescription);
            Assert.True(Helper.ExtensionExists(lWorld.ListExtension, lPartition, out lDescription));
            Assert.Equal("[Distribution List] " + lWorld.Name + " List x " + lWorld.ListExtension, lDescription);

            // Extensions are unique only within a partition.
            Assert.False(Helper.ExtensionExists(lWorld.UserExtension, new TestTenant().PartitionObjectId, out lDescription));
            // An empty extension is never reported as taken.
            Assert.False(Helper.ExtensionExists("", lPartition, out lDescription));
            // A null partition id throws rather than returning false.
            Assert.ThrowsAny<Exception>(() => Helper.ExtensionExists(lWorld.UserExtension, null, out lDescription));
            DataTable lTable;
            // A blocking fill still succeeds after that throw, run here on a thread-pool thread.
            Assert.True((await Task.Run(() => Helper.FillDataTableBlocking("SELECT 1 AS One", out lTable))).Successful);
            // An id with no match gives "NO MATCH FOUND" for a user and "[Unknown Handler Type]"
            // for a handler.
            Assert.Equal("NO MATCH FOUND", Helper.GetObjectDescription("missing", ConnectionAdoNetDatabaseFunctions.ObjectsTypesWithExtensions.User));
            Assert.Equal("[Unknown Handler Type]", Helper.GetObjectDescription("missing", ConnectionAdoNetDatabaseFunctions.ObjectsTypesWithExtensions.Handler));
        }

        [Theory]
        [InlineData(0, "", "Ignore Key")]
        [InlineData(1, "", "Hang Up")]
        [InlineData(4, "", "Take Message")]
        [InlineData(5, "", "Skip Greeting")]
        [InlineData(6, "", "Repeat Greeting")]
        [InlineData(8, "", "Route from next call routing rule")]
        [InlineData(3, "", "(error) invalid action ID:3")]
        [InlineData(2, "", "(error) invalid empty conversaton name passed to GetActionDescription on ConnectionADONETDatabaseFunctions")]
        [InlineData(2, "SubSignIn", "Route to user sign in")]
        [InlineData(2, "GreetingsAdministrator", "Route to Greetings administrator")]
        [InlineData(2, "ConvHotelCheckedOut", "Route to checked out hotel guest conversation")]
        [InlineData(2, "ConvCvmMboxReset", "Route to Community Voice Mail box reset")]
        [InlineData(2, "SubSysTransfer", "Route to user system transfer")]
        [InlineData(2, "SystemTransfer", "Route to system transfer")]
        [InlineData(2, "EasySignIn", "Route to easy subscriber sign in")]
        [InlineData(2, "TransferAltContactNumber", "Alternate contact number")]
        [InlineData(2, "BroadcastMessageAdministrator", "Broadcast message administrator")]
        [InlineData(2, "Nothing", "(error) invalid conversation name:Nothing")]
        [InlineData(2, "AD", "Invalid Link!")]
        [InlineData(2, "PHTransfer", "Invalid Link!")]
        [InlineData(2, "PHGreeting", "Invalid Link!")]
        [InlineData(2, "PHInterview", "Send to interviewer:Invalid Link!")]
        public void J19_EachCallActionAndConversationIsDescribed(int pAction, string pConversation, string pDescription)
        {
            // Action 2 is described by its conversation name; the other actions have fixed texts,
            // and 3 is invalid. With object ids that match nothing, the conversations that name an
            // object give "Invalid Link!", and PHInterview puts its prefix in front of it.
            Assert.Equal(pDescription, Helper.GetActionDescription(pConversation, pAction, "missing", "missing"));
        }

        [Fact]
        public void J19_ActionsThatNameServerObjectsDescribeThem()
        {
            var lWorld = ServerWorld.Shared.Value;
            var lPrimaryHandler = ServerWorld.Value("SELECT CallHandlerObjectId FROM vw_Subscriber WHERE ObjectId=?", lWorld.UserObjectId);
            // "ad" matches like AD, so conversation names are matched regardless of case.
            Assert.Equal("Route to name lookup handler:" + lWorld.Name + " Directory", Helper.GetActionDescription("ad", 2, lWorld.DirectoryHandlerObjectId, ""));
            Assert.Equal("Ring phone for call handler=" + lWorld.Name + " Handler", Helper.GetActionDescription("PHTransfer", 2, lWorld.CallHandlerObjectId, ""));
            // The same PHTransfer text differs when the id is a user's primary call handler: it
            // names the subscriber instead of the call handler.
            Assert.Equal("Ring phone for subscriber:" + lWorld.Name + " User", Helper.GetActionDescription("PHTransfer", 2, lPrimaryHandler, ""));
            Assert.Equal("Send to greeting for call handler=" + lWorld.Name + " Handler", Helper.GetActionDescription("PHGreeting", 2, lWorld.CallHandlerObjectId, ""));
            Assert.Equal("Send to greeting for subscriber:" + lWorld.Name + " User", Helper.GetActionDescription("PHGreeting", 2, lPrimaryHandler, ""));
            Assert.Equal("Send to interviewer:" + lWorld.Name + " Interviewer", Helper.GetActionDescription("CHInterview", 2, lWorld.InterviewerObjectId, ""));

            var lMenuEntry = ServerWorld.Value("SELECT ObjectId FROM vw_MenuEntry WHERE CallHandlerObjectId=? AND TouchtoneKey='2'", lWorld.CallHandlerObjectId);
            // Action 7 reads the alternate number from the menu entry given as the last argument;
            // with none stored, the program's "[EMPTU]" placeholder is shown.
            Assert.Equal("Transfer to alternate contact number:[EMPTU]", Helper.GetActionDescription("", 7, "", lMenuEntry));
            Assert.Equal(1, Helper.ExecuteNonQuery("INSERT INTO vw_AlternateContactNumber (MenuEntryObjectId, TransferNumber) VALUES (?, ?)", lMenuEntry, "5551234"));
            Assert.Equal("Transfer to alternate contact number:5551234", Helper.GetActionDescription("", 7, "", lMenuEntry));
        }

        [Fact]
        public void J20_ServerSettingsFilesAndRolesAreRead()
        {
            Assert.Equal("300", Helper.GetConfigurationString("System.Messaging.MaxMessageLength"));
            // An empty setting name gives an empty string.
            Assert.Equal("", Helper.GetConfigurationString(""));

            var lFileName = Helper.GetRemoteFileName();
            Assert.EndsWith(".wav", lFileName);
            Assert.False(Helper.IsStreamFileMarkedDeleted(lFileName));
            // Setting TimeDeleted one day in the past is what makes the file count as deleted.
            Assert.Equal(1, Helper.ExecuteNonQuery("UPDATE vw_StreamFile SET TimeDeleted=now() - interval '1 day' WHERE FileName=?", lFileName));
            Assert.True(Helper.IsStreamFileMarkedDeleted(lFileName));
            // A file name with no row is not marked deleted.
            Assert.False(Helper.IsStreamFileMarkedDeleted("missing.wav"));

            // "PHTRANSFER" is found, so conversation names are looked up regardless of case.
            Assert.True(Helper.ConnectionConversationNameExists("PHTRANSFER"));
            Assert.False(Helper.ConnectionConversationNameExists("NoSuchConversation"));
            Assert.Equal(ServerWorld.Value("SELECT ObjectId FROM vw_Role WHERE RoleName=?", "Greeting Administrator"), Helper.GreetingsAdministratorRoleObjectId);
        }

        [Fact]
        public void J21_AComboBoxOfServerObjectsIsFilledAndRead()
        {
            var lWorld = ServerWorld.Shared.Value;
            TestUi.Run(() =>
            {
                var lComboBox = new ComboBox();
                // The where clause limits the box to the shared tenant's lists, and "(none)" is
                // put ahead of them as the first item.
                Helper.FillComboBoxWithObjects(lComboBox, "vw_DistributionList", "DisplayName", "ObjectId", true,
                    "PartitionObjectId='" + lWorld.Tenant.PartitionObjectId + "'", "(none)");
                Assert.Equal(new[] { "(none)", lWorld.Name + " List" }, lComboBox.Items.Cast<object>().Select(i => i.ToString()));
                // No list id can be read from the box at this point, so the id comes back empty.
                Assert.Equal("", ConnectionAdoNetDatabaseFunctions.GetIdFromCurrentComboBoxItem(lComboBox));

                Assert.True(ConnectionAdoNetDatabaseFunctions.SetSelectedComboBoxItemById(lComboBox, lWorld.ListObjectId));
                Assert.Equal(lWorld.ListObjectId, ConnectionAdoNetDatabaseFunctions.GetIdFromCurrentComboBoxItem(lComboBox));
                Assert.Equal(lWorld.Name + " List", ConnectionAdoNetDatabaseFunctions.GetComboBoxDisplayNameByItemId(lComboBox, lWorld.ListObjectId));
                // An id that no item holds gives false and an empty display name, with no message.
                Assert.False(ConnectionAdoNetDatabaseFunctions.SetSelectedComboBoxItemById(lComboBox, "missing"));
                Assert.Equal("", ConnectionAdoNetDatabaseFunctions.GetComboBoxDisplayNameByItemId(lComboBox, "missing"));

                // No partition matches, so the refill leaves the box empty.
                Helper.FillComboBoxWithObjects(lComboBox, "vw_Partition", "Name", "ObjectId", false, "ObjectId='missing'");
                Assert.Empty(lComboBox.Items);
                // Only this call on the empty box raises a message, the single one checked after
                // TestUi.Run.
                Assert.False(ConnectionAdoNetDatabaseFunctions.SetSelectedComboBoxItemById(lComboBox, lWorld.ListObjectId));
            });
            Assert.Equal(new[] { "(error) Empty ComboBox passed to SetSelectedComboBoxItemById on ConnectionADONETDatabaseFunctions" }, TestUi.TakeMessages());
        }

        [Fact]
        public void J22_ExtensionsAreDigitsOnly()
        {
            // An empty extension passes by default; with the third argument false it is refused.
            Assert.True(ConnectionAdoNetDatabaseFunctions.IsValidExtension(""));
            Assert.False(ConnectionAdoNetDatabaseFunctions.IsValidExtension("", 0, false));
            // The extension is trimmed first, so " 1234 " passes with a length of 4 while "123"
            // fails.
            Assert.True(ConnectionAdoNetDatabaseFunctions.IsValidExtension(" 1234 ", 4));
            Assert.False(ConnectionAdoNetDatabaseFunctions.IsValidExtension("123", 4));
            Assert.False(ConnectionAdoNetDatabaseFunctions.IsValidExtension("12a"));
            // Only digits count, so a minus sign is refused.
            Assert.False(ConnectionAdoNetDatabaseFunctions.IsValidExtension("-5"));
        }

        [Fact]
        public void J22_TextAndValueHelpers()
        {
            Assert.Equal(1, ConnectionAdoNetDatabaseFunctions.IntFromBool(true));
            Assert.Equal(0, ConnectionAdoNetDatabaseFunctions.IntFromBool(false));
            // Table names are matched regardless of case and the columns come back lowercased; a
            // table with no listed key, or an empty name, gives an empty list.
            Assert.Equal(new[] { "callhandlerobjectid", "greetingtype" }, ConnectionAdoNetDatabaseFunctions.GetUniqueColumnForTable("VW_Greeting"));
            Assert.Equal(new[] { "objectid" }, ConnectionAdoNetDatabaseFunctions.GetUniqueColumnForTable("vw_Partition"));
            Assert.Empty(ConnectionAdoNetDatabaseFunctions.GetUniqueColumnForTable("vw_directorystatus"));
            Assert.Empty(ConnectionAdoNetDatabaseFunctions.GetUniqueColumnForTable(""));
            // QuerySafe trims and doubles each quote, so running it again doubles them again,
            // while an already escaped \% is left alone and null gives "".
            Assert.Equal("O''Brien", " O'Brien ".QuerySafe());
            Assert.Equal("O''''Brien", "O''Brien".QuerySafe());
            Assert.Equal("50\\%", "50%".QuerySafe());
            Assert.Equal("50\\%", "50\\%".QuerySafe());
            Assert.Equal("", ((string)null).QuerySafe());
            // The text is trimmed, and wrapped in double quotes only when it contains a comma.
            Assert.Equal("\"Smith, John\"", " Smith, John ".WrapWithQuotesIfContainsComman());
            Assert.Equal("Smith", " Smith ".WrapWithQuotesIfContainsComman());
            Assert.Equal("", "".WrapWithQuotesIfContainsComman());
            // ToString joins the query and the error as "Query=", the query, " \n Error=" and the
            // error.
            Assert.Equal("Query=SELECT 1 \n Error=none", new DbFetchResult { SQLQuery = "SELECT 1", ErrorDetails = "none" }.ToString());
        }
    }
}
