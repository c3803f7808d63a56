/*
 * Drives the login window through ProgramFixture.LogIn inside TestUi.Run, then checks the global
 * connection state and the three Add buttons. Message boxes raised during the run are read
 * afterwards with TestUi.TakeMessages. The shared ProgramFixture logs in once before these tests,
 * so a connection already exists when the refused-login cases run.
 */
using System.Data;
using System.Windows.Forms;
using Calranex.Utility;
using Xunit;

namespace PartitionManager.Tests
{
    [Collection("Program")]
    public class LoginTests
    {
        [Fact]
        public void J1_LoginFillsCurrentConnectionServerAndEnablesTheAddButtons()
        {
            TestUi.Run(() =>
            {
                // Uses the fixture's own constants, so this repeats the login the fixture already
                // made.
                var lForm = ProgramFixture.LogIn(ProgramFixture.ServerName, ProgramFixture.Login, ProgramFixture.Password);
                var lServer = GlobalItems.CurrentConnectionServer;
                Assert.Equal("localhost", lServer.DatabaseServerName);
                Assert.Equal(ConnectionState.Open, lServer.CxnDbConnection.State);
                Assert.Equal(ConnectionState.Open, lServer.DatabaseFunctions.GetIfxConnectionStatus());
                Assert.Equal(lServer.PrimaryLocationObjectId, lServer.DatabaseFunctions.PrimaryLocationObjectId);
                // Only the id's length is fixed here; its value comes from the server.
                Assert.Equal(36, lServer.PrimaryLocationObjectId.Length);
                Assert.Equal(ConnectionState.Open, SettingsAccessDatabaseFunctions.OleDbConnection.State);
                Assert.True(TestUi.Find<Button>(lForm, "buttonAddCallHandler").Enabled);
                Assert.True(TestUi.Find<Button>(lForm, "buttonAddDistributionList").Enabled);
                Assert.True(TestUi.Find<Button>(lForm, "buttonAddNameLookupHandler").Enabled);
                lForm.Close();
            });
            // Read after Run returns; an empty list means the successful login showed no message.
            Assert.Empty(TestUi.TakeMessages());
        }

        [Theory]
        [InlineData("", "pmadmin", "standin", "A server name, login and password are required")]
        [InlineData("localhost", "pmadmin", "wrong", "Unable to log in to the server:")]
        [InlineData("no-such-server.invalid", "pmadmin", "standin", "Unable to log in to the server:")]
        public void J1_RefusedOrEmptyLoginGivesAMessageAndKeepsTheAddButtonsDisabled(string pServer, string pLogin, string pPassword, string pMessage)
        {
            // Held by reference so the last assertion can show that a failed login leaves the
            // earlier connection in place.
            var lServerBefore = GlobalItems.CurrentConnectionServer.CxnDbConnection;
            TestUi.Run(() =>
            {
                var lForm = ProgramFixture.LogIn(pServer, pLogin, pPassword);
                Assert.False(TestUi.Find<Button>(lForm, "buttonAddCallHandler").Enabled);
                Assert.False(TestUi.Find<Button>(lForm, "buttonAddDistributionList").Enabled);
                Assert.False(TestUi.Find<Button>(lForm, "buttonAddNameLookupHandler").Enabled);
                lForm.Close();
            });
            // Exactly one message is required, and only its start is compared, so whatever follows
            // the colon may vary.
            Assert.StartsWith(pMessage, Assert.Single(TestUi.TakeMessages()));
            Assert.Same(lServerBefore, GlobalItems.CurrentConnectionServer.CxnDbConnection);
        }
    }
}
