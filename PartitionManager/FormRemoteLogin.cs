/*
 * Gathers a server name, login and password, opens the program's settings database and then logs
 * in to the server's directory database through the shared GlobalItems.CurrentConnectionServer.
 * The three add buttons start disabled and are enabled only after a login succeeds. Each add
 * button opens a modal FormAddObjectToTenant for one TenantObjectTypes value. A failed login does
 * not touch the buttons or the title. After an earlier success they stay on for the server logged
 * in to before, because LoginDatabase keeps that server's properties when it refuses a login.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Calranex.Utility;

namespace PartitionManager
{
    /// <summary>
    /// The start window: logs in to a Connection server, then offers the objects that can be added
    /// to that server's tenants.
    /// </summary>
    public partial class FormRemoteLogin : Form
    {
        /// <summary>
        /// Both files are looked up in the executable's base directory. The schema file is read
        /// only when the database file does not exist yet, and a database file that fails to be
        /// made is deleted again.
        /// </summary>
        private const string SettingsDatabaseFileName = "PartitionManager.mdb";
        private const string SettingsSchemaFileName = "SettingsSchema.sql";

        public FormRemoteLogin()
        {
            InitializeComponent();
        }

        private void buttonLogin_Click(object sender, EventArgs e)
        {
            // Server name and login are checked after trimming, so text of only spaces counts as
            // empty. The password is checked untrimmed, so spaces alone pass, and it goes to the
            // server exactly as typed.
            if (string.IsNullOrEmpty(textBoxServerName.Text.Trim()) || string.IsNullOrEmpty(textBoxLogin.Text.Trim()) ||
                string.IsNullOrEmpty(textBoxPassword.Text))
            {
                MessageBox.Show("A server name, login and password are required");
                return;
            }

            // The tenant list lives in the settings database, which is opened before the server.
            // OpenDatabase tells the user itself when it fails.
            if (!SettingsAccessDatabaseFunctions.OpenDatabase(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsDatabaseFileName),
                                                              Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsSchemaFileName)))
            {
                return;
            }

            string strError;
            // The wait cursor covers the LoginDatabase call, which opens the connection and runs
            // the primary-location query on this UI thread, so the window does not respond until
            // it returns.
            Cursor = Cursors.WaitCursor;
            var bLoggedIn = GlobalItems.CurrentConnectionServer.LoginDatabase(textBoxServerName.Text.Trim(), textBoxLogin.Text.Trim(),
                                                                              textBoxPassword.Text, this, out strError);
            Cursor = Cursors.Default;
            if (!bLoggedIn)
            {
                // strError holds either the provider's exception text from opening the connection
                // or the note that the primary location could not be read.
                MessageBox.Show("Unable to log in to the server:" + strError);
                return;
            }

            // The name shown is the trimmed one stored by LoginDatabase, so input " cuc1 " gives
            // the title "Partition Manager - cuc1".
            Text = "Partition Manager - " + GlobalItems.CurrentConnectionServer.DatabaseServerName;
            buttonAddCallHandler.Enabled = true;
            buttonAddDistributionList.Enabled = true;
            buttonAddNameLookupHandler.Enabled = true;
        }

        private void buttonAddCallHandler_Click(object sender, EventArgs e)
        {
            ShowAddObjectDialog(TenantObjectTypes.CallHandler, "Add Call Handler to Tenant");
        }

        private void buttonAddDistributionList_Click(object sender, EventArgs e)
        {
            ShowAddObjectDialog(TenantObjectTypes.DistributionList, "Add Distribution List to Tenant");
        }

        private void buttonAddNameLookupHandler_Click(object sender, EventArgs e)
        {
            ShowAddObjectDialog(TenantObjectTypes.NameLookupHandler, "Add Name Lookup Handler to Tenant");
        }

        /// <summary>
        /// The using block disposes the dialog once ShowDialog returns, so each click builds a
        /// fresh one; its DialogResult is not read.
        /// </summary>
        private void ShowAddObjectDialog(TenantObjectTypes pObjectType, string pDialogTitle)
        {
            using (var formAdd = new FormAddObjectToTenant(pObjectType, pDialogTitle))
            {
                formAdd.ShowDialog(this);
            }
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            GlobalItems.OpenHelpFile();
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            GlobalItems.FinalExit(true);
        }
    }
}
