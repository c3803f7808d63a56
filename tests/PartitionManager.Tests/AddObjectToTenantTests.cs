/*
 * Drives the add-to-tenant dialog through its controls as a user would, then checks the message
 * boxes it raised and the rows it left in the directory views. Create fills the form for one
 * tenant, presses Create and asserts whether the display name box was emptied, which these tests
 * read as the sign that an object was made. Rows then reads a view filtered by that tenant's
 * partition. The tests that create objects each make a fresh TestTenant, so counts in its
 * partition see only their own rows. Messages pile up in TestUi until TakeMessages drains them, so
 * each test takes them before asserting on the next batch.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Calranex.Unity.Connection;
using Xunit;

namespace PartitionManager.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection run one after another, which matters here because the
    /// last test swaps the shared GlobalItems.CurrentConnectionServer.
    /// </summary>
    [Collection("Program")]
    public class AddObjectToTenantTests
    {
        /// <summary>
        /// Opens the dialog as the login window does, picks the tenant, types and presses Create.
        /// </summary>
        private static void Create(TenantObjectTypes pObjectType, TestTenant pTenant, string pDisplayName, string pExtension,
            string pAlias = "", bool pVoiceEnabled = false, bool pExpectCleared = true)
        {
            TestUi.Run(() =>
            {
                using (var lForm = new FormAddObjectToTenant(pObjectType, "Add to Tenant"))
                {
                    lForm.Show();
                    var lTenants = TestUi.Find<ComboBox>(lForm, "comboBoxTenants");
                    // Single throws unless exactly one listed tenant shows this display name, so
                    // the test tenant's name must be unique among the tenants the dialog loads.
                    lTenants.SelectedItem = lTenants.Items.Cast<object>().Single(i => i.ToString() == pTenant.DisplayName);
                    TestUi.Find<TextBox>(lForm, "textBoxDisplayName").Text = pDisplayName;
                    TestUi.Find<TextBox>(lForm, "textBoxExtension").Text = pExtension;
                    TestUi.Find<TextBox>(lForm, "textBoxAlias").Text = pAlias;
                    TestUi.Find<CheckBox>(lForm, "checkVoiceEnabled").Checked = pVoiceEnabled;
                    // PerformClick raises Click at once on this thread, so the assertions below
                    // already see what the Create handler did.
                    lForm.buttonCreate.PerformClick();
                    // A create that went ahead empties the display name; a refused one leaves the
                    // entries in place, and pExpectCleared says which of the two is expected.
                    Assert.Equal(pExpectCleared, TestUi.Find<TextBox>(lForm, "textBoxDisplayName").Text == "");
                    // Whether or not the create went ahead, the button must be left enabled for
                    // another try.
                    Assert.True(lForm.buttonCreate.Enabled);
                }
            });
        }

        private static DataTable Rows(string pQuery, string pPartitionObjectId)
        {
            DataTable lTable;
            // The ? marker is bound to the partition id. Asserting Successful makes a failed query
            // fail the test here instead of handing back an unusable table.
            Assert.True(GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking(pQuery, out lTable, false, pPartitionObjectId).Successful);
            return lTable;
        }

        [Fact]
        public void J2_CreateAddsACallHandlerFromThePartitionsTemplate()
        {
            var lTenant = new TestTenant();
            var lExtension = TestTenant.NewExtension();
            // The stored name gets the tenant's display name as a prefix: for a tenant shown as
            // "T1", "Main" is saved as "T1_Main".
            Create(TenantObjectTypes.CallHandler, lTenant, "Main", lExtension);

            Assert.Equal(new[] { "Call handler created" }, TestUi.TakeMessages());
            // Single requires that the one create left exactly one handler in the tenant's
            // partition.
            var lHandler = Rows("SELECT DisplayName, DTMFAccessID, TemplateObjectId FROM vw_CallHandler WHERE PartitionObjectId=?", lTenant.PartitionObjectId).Rows.Cast<DataRow>().Single();
            Assert.Equal(lTenant.DisplayName + "_Main", lHandler["DisplayName"]);
            Assert.Equal(lExtension, lHandler["DTMFAccessID"]);
            Assert.Equal(lTenant.HandlerTemplateObjectId, lHandler["TemplateObjectId"]);
        }

        [Fact]
        public void J3_CreateAddsADistributionListWithThePrefixedAlias()
        {
            var lTenant = new TestTenant();
            var lExtension = TestTenant.NewExtension();
            Create(TenantObjectTypes.DistributionList, lTenant, "Sales", lExtension, "sales");

            Assert.Equal(new[] { "Public list created" }, TestUi.TakeMessages());
            var lList = Rows("SELECT Alias, DisplayName, DTMFAccessID FROM vw_DistributionList WHERE PartitionObjectId=?", lTenant.PartitionObjectId).Rows.Cast<DataRow>().Single();
            // The alias is prefixed and lowercased while the display name keeps its case: for
            // tenant "Acme", alias "sales" becomes "acme_sales" and name "Sales" becomes
            // "Acme_Sales".
            Assert.Equal((lTenant.DisplayName + "_sales").ToLower(), lList["Alias"]);
            Assert.Equal(lTenant.DisplayName + "_Sales", lList["DisplayName"]);
            Assert.Equal(lExtension, lList["DTMFAccessID"]);
        }

        [Fact]
        public void J4_CreateAddsAVoiceEnabledNameLookupHandler()
        {
            var lTenant = new TestTenant();
            var lExtension = TestTenant.NewExtension();
            Create(TenantObjectTypes.NameLookupHandler, lTenant, "Directory", lExtension, pVoiceEnabled: true);

            Assert.Equal(new[] { "Name lookup handler created" }, TestUi.TakeMessages());
            var lHandler = Rows("SELECT DisplayName, DTMFAccessID, VoiceEnabled FROM vw_DirectoryHandler WHERE PartitionObjectId=?", lTenant.PartitionObjectId).Rows.Cast<DataRow>().Single();
            Assert.Equal(lTenant.DisplayName + "_Directory", lHandler["DisplayName"]);
            Assert.Equal(lExtension, lHandler["DTMFAccessID"]);
            // The view gives VoiceEnabled back as a short, so the checked box is stored as the
            // number 1, not as a bool.
            Assert.Equal((short)1, lHandler["VoiceEnabled"]);
        }

        [Fact]
        public void J2_J3_CreateRefusesBadEntriesAndConflictsAndCreatesNothing()
        {
            var lTenant = new TestTenant();
            var lExtension = TestTenant.NewExtension();
            string lExisting;
            // Seeds a handler directly through the server functions, giving the refusals below an
            // existing name and extension to clash with.
            Assert.True(GlobalItems.ServerDatabaseFunctions.AddCallHandler(lTenant.HandlerTemplateObjectId, lTenant.DisplayName + "_Main", lExtension, out lExisting));
            // The list made here is a second clash target; TakeMessages discards its success
            // message so the list below holds only the refusals.
            Create(TenantObjectTypes.DistributionList, lTenant, "Sales", "", "sales");
            TestUi.TakeMessages();

            // A name of one space counts as empty, so the name is trimmed before the check.
            Create(TenantObjectTypes.CallHandler, lTenant, " ", "", pExpectCleared: false);
            // The extension must be digits only, so "12a" is refused before anything reaches the
            // server.
            Create(TenantObjectTypes.CallHandler, lTenant, "Other", "12a", pExpectCleared: false);
            // The seeded handler already holds this extension in the same partition.
            Create(TenantObjectTypes.CallHandler, lTenant, "Other", lExtension, pExpectCleared: false);
            // "MAIN" clashes with the seeded "_Main" handler, so name clashes are found regardless
            // of case.
            Create(TenantObjectTypes.CallHandler, lTenant, "MAIN", "", pExpectCleared: false);
            // A distribution list needs an alias; an empty one is refused.
            Create(TenantObjectTypes.DistributionList, lTenant, "Support", "", "", pExpectCleared: false);
            // "SALES" becomes the same lowercased prefixed alias as the list made above, so it is
            // refused.
            Create(TenantObjectTypes.DistributionList, lTenant, "Support", "", "SALES", pExpectCleared: false);

            // One message per refused attempt, in the order tried, with the wording exactly as the
            // program shows it.
            Assert.Equal(new[]
            {
                "A display name is required",
                "Only digits are allowed for extensions",
                "Extension is not unique for that tenant - conflict with:[Call Hanlder] " + lTenant.DisplayName + "_Main x " + lExtension,
                "Handler display name conflicts with another handler in the database:",
                "An alias is required",
                "List alias conflicts with another list in the database:Distribution List with alias=" + (lTenant.DisplayName + "_sales").ToLower()
            }, TestUi.TakeMessages());
            // Still one handler and one list in the partition: each refusal above created nothing.
            Assert.Single(Rows("SELECT ObjectId FROM vw_CallHandler WHERE PartitionObjectId=?", lTenant.PartitionObjectId).Rows);
            Assert.Single(Rows("SELECT ObjectId FROM vw_DistributionList WHERE PartitionObjectId=?", lTenant.PartitionObjectId).Rows);
        }

        [Fact]
        public void J2_WithNoTenantForTheServerTheDialogSaysSoAndCloses()
        {
            // Keeps the logged-in server so that the finally block can put it back; the other
            // tests in this collection rely on that login.
            var lLoggedIn = GlobalItems.CurrentConnectionServer;
            // A fresh ConnectionServer is used here as a server with no tenants.
            GlobalItems.CurrentConnectionServer = new ConnectionServer();
            try
            {
                TestUi.Run(() =>
                {
                    using (var lForm = new FormAddObjectToTenant(TenantObjectTypes.CallHandler, "Add Call Handler to Tenant"))
                    {
                        // With no tenant to offer, the dialog closes itself during ShowDialog and
                        // returns Cancel without any click.
                        Assert.Equal(DialogResult.Cancel, lForm.ShowDialog());
                    }
                });
            }
            finally
            {
                GlobalItems.CurrentConnectionServer = lLoggedIn;
            }
            // The message is checked after the login is back in place, so a failure here still
            // leaves the shared server restored.
            Assert.Equal(new[] { "There are no tenants to add handlers to." }, TestUi.TakeMessages());
        }
    }
}
