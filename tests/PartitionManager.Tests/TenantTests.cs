/*
 * Tests TenantDatabaseFunctions against the settings database: adding, removing and looking up
 * tenants, counts and raw readers, false returns on bad queries or a closed database, and filling
 * a combo box on the shared UI thread. Most tests make their own TestTenant with a random display
 * name, so rows from different tests do not match each other's lookups. One test closes and
 * reopens the shared connection, and another compares tenant counts before and after, so these
 * tests depend on running one at a time.
 */
using System.Linq;
using System.Windows.Forms;
using Calranex.Utility;
using Xunit;

namespace PartitionManager.Tests
{
    /// <summary>
    /// xUnit never runs tests in the same collection in parallel, which the closed-connection test
    /// and the before/after count rely on.
    /// </summary>
    [Collection("Program")]
    public class TenantTests
    {
        [Fact]
        public void J7_AddTenantRegistersATenantAndRemoveTenantRemovesIt()
        {
            string lTenantObjectId;
            // The ids here are plain text, not server objects; the test only checks that a
            // settings row is stored, found and removed.
            Assert.True(TenantDatabaseFunctions.AddTenant("localhost", "J7 Tenant", "j7.example.com", "partition", "search space",
                "switch", "schedule set", "schedule", out lTenantObjectId));
            string lFound;
            Assert.True(TenantDatabaseFunctions.FindTenantByDisplayName("J7 Tenant", out lFound));

            Assert.True(TenantDatabaseFunctions.RemoveTenant(lTenantObjectId));
            string lIgnored;
            // After removal the details lookup must fail; one variable receives all six outputs
            // because none are checked.
            Assert.False(TenantDatabaseFunctions.GetTenantDetails(lTenantObjectId, out lIgnored, out lIgnored, out lIgnored,
                out lIgnored, out lIgnored, out lIgnored));
        }

        [Fact]
        public void J7_AddTenantWithoutAnOpenSettingsDatabaseFails()
        {
            // The tenant is made while the connection is still open, so a real row exists for
            // RemoveTenant to try.
            var lTenant = new TestTenant();
            SettingsAccessDatabaseFunctions.CloseDatabase();
            try
            {
                string lTenantObjectId;
                Assert.False(TenantDatabaseFunctions.AddTenant("localhost", "Closed", "", "", "", "", "", "", out lTenantObjectId));
                Assert.False(TenantDatabaseFunctions.RemoveTenant(lTenant.TenantObjectId));
            }
            finally
            {
                // Reopening in finally keeps the connection usable for later tests even when an
                // assert above fails.
                SettingsAccessDatabaseFunctions.OleDbConnection.Open();
            }
            string lFound;
            // The tenant is still found, so the RemoveTenant call made while the database was
            // closed did not delete its row.
            Assert.True(TenantDatabaseFunctions.FindTenantByDisplayName(lTenant.DisplayName, out lFound));
        }

        [Fact]
        public void J8_LookupsReadTheStoredTenant()
        {
            int lCountBefore;
            // The count is taken before the tenant exists; the check later expects exactly one
            // more.
            Assert.True(TenantDatabaseFunctions.GetCount("SELECT COUNT(*) FROM Tenants", out lCountBefore));
            var lTenant = new TestTenant();

            string lSwitch, lPartition, lScheduleSet, lSchedule, lSearchSpace, lDisplayName;
            Assert.True(TenantDatabaseFunctions.GetTenantDetails(lTenant.TenantObjectId, out lSwitch, out lPartition,
                out lScheduleSet, out lSchedule, out lSearchSpace, out lDisplayName));
            // The six outputs are compared as arrays in out-parameter order, so one mismatch
            // reports every value.
            Assert.Equal(new[] { lTenant.MediaSwitchObjectId, lTenant.PartitionObjectId, lTenant.ScheduleSetObjectId,
                    lTenant.ScheduleObjectId, lTenant.SearchSpaceObjectId, lTenant.DisplayName },
                new[] { lSwitch, lPartition, lScheduleSet, lSchedule, lSearchSpace, lDisplayName });

            // Text compares without regard to case, as Access does.
            string lFound;
            Assert.True(TenantDatabaseFunctions.FindTenantByDisplayName(lTenant.DisplayName.ToUpper(), out lFound));
            Assert.Equal(lTenant.TenantObjectId, lFound);
            // For a tenant named Tab12cd34 this searches "Tab12cd34.EXAMPLE.com" against the
            // stored "Tab12cd34.example.com".
            Assert.True(TenantDatabaseFunctions.FindTenantByDomainName(lTenant.DisplayName + ".EXAMPLE.com", out lFound));
            Assert.Equal(lTenant.TenantObjectId, lFound);
            Assert.False(TenantDatabaseFunctions.FindTenantByDisplayName("no such tenant", out lFound));
            // A miss returns false and leaves the output as an empty string rather than null.
            Assert.Equal("", lFound);

            int lCount;
            Assert.True(TenantDatabaseFunctions.GetCount("SELECT COUNT(*) FROM Tenants", out lCount));
            Assert.Equal(lCountBefore + 1, lCount);

            Assert.True(TenantDatabaseFunctions.FillDataReader("SELECT DomainName FROM Tenants WHERE ObjectId=?", out var lReader, true, lTenant.TenantObjectId));
            Assert.True(lReader.Read());
            // The column is read as "domainname" although the query names DomainName; ADO.NET
            // readers fall back to a case-insensitive name match.
            Assert.Equal(lTenant.DisplayName + ".example.com", lReader["domainname"]);
            lReader.Dispose();
        }

        [Fact]
        public void J8_QueryErrorsReturnFalse()
        {
            int lCount;
            // A query that returns text instead of a number counts as a failure, as does the empty
            // query below.
            Assert.False(TenantDatabaseFunctions.GetCount("SELECT DisplayName FROM Tenants WHERE 1=1", out lCount));
            Assert.False(TenantDatabaseFunctions.GetCount("", out lCount));
            // No tenant has the id "none", so a query that matches no row also returns false.
            Assert.False(TenantDatabaseFunctions.FillDataReader("SELECT * FROM Tenants WHERE ObjectId=?", out var lReader, true, "none"));
            Assert.False(TenantDatabaseFunctions.FillDataReader("", out lReader));
            // After a failed fill, the reader output is null.
            Assert.Null(lReader);
        }

        [Fact]
        public void J8_DropDownListsOnlyTheLoggedInServersTenants()
        {
            var lTenant = new TestTenant();
            string lOtherServersTenant;
            // This tenant belongs to another server, so it must not appear in the list filled
            // below.
            Assert.True(TenantDatabaseFunctions.AddTenant("otherserver", "Other " + lTenant.DisplayName, "", "", "", "", "", "", out lOtherServersTenant));
            // Controls are created on the shared UI thread, where the program's forms also live.
            TestUi.Run(() =>
            {
                var lComboBox = new ComboBox();
                // A combo box with no selected item gives an empty id.
                Assert.Equal("", TenantDatabaseFunctions.GetIdFromCurrentComboBoxItem(lComboBox));
                TenantDatabaseFunctions.FillInDropDownWithTenants(lComboBox);
                // Filling selects the first item.
                Assert.Equal(0, lComboBox.SelectedIndex);
                Assert.DoesNotContain(lComboBox.Items.Cast<object>(), i => i.ToString() == "Other " + lTenant.DisplayName);
                // Single throws unless exactly one item has the tenant's name, so this also checks
                // that it is listed once.
                lComboBox.SelectedItem = lComboBox.Items.Cast<object>().Single(i => i.ToString() == lTenant.DisplayName);
                Assert.Equal(lTenant.TenantObjectId, TenantDatabaseFunctions.GetIdFromCurrentComboBoxItem(lComboBox));
            });
        }
    }
}
