/*
 * Dialog that creates one tenant-scoped object (a call handler, a distribution list or a name
 * lookup handler), chosen by the type passed to the constructor. The Create click validates the
 * input, fetches the selected tenant's partition and display name, checks that the extension is
 * free in that partition, then starts the matching Add method on a background task and waits on a
 * modal splash screen. Each Add method prefixes names with the tenant display name, checks for
 * name conflicts, creates the object and hands the new id to its Complete method. That Complete
 * method moves onto the UI thread, closes the splash, re-enables Create and reports the outcome.
 * The splash field is the state shared between the click handler and the Complete methods.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Calranex.Unity.Connection;
using Calranex.Utility;

namespace PartitionManager
{
    public partial class FormAddObjectToTenant : Form
    {
        /// <summary>
        /// Fixed at construction; decides which optional controls are shown, whether an alias is
        /// required, and which Add method the Create click starts.
        /// </summary>
        private readonly TenantObjectTypes _typeOfObjectToCreate ;
        /// <summary>
        /// Created on each Create click before a task starts; a Complete method closes it, which
        /// ends the ShowDialog call in buttonCreate_Click, and that handler then disposes it.
        /// </summary>
        private FrmSplashScreen _splashScreen;
        /// <summary>
        /// These delegate types let each Complete method re-invoke itself on the UI thread through
        /// Control.Invoke when it is called from the background task.
        /// </summary>
        private delegate void CompleteCallHandlerCreationDelegate(string pNewHandlerObjectId);
        private delegate void CompleteInterviewHandlerCreationDelegate(string pNewHandlerObjectId);
        private delegate void CompleteListCreationDelegate(string pNewListObjectId);
        private delegate void CompleteNameLookupHandlerCreationDelegate(string pNewHandlerObjectId);

        /// <summary>
        /// The caller's title replaces the designer's fixed caption, so one dialog serves every
        /// object type.
        /// </summary>
        public FormAddObjectToTenant(TenantObjectTypes pObjectType, string pDialogTitle)
        {
            InitializeComponent();
            Text = pDialogTitle;
            _typeOfObjectToCreate = pObjectType;
            // All optional controls start hidden, and only the ones the object type needs are
            // shown again; call handlers and any other type keep just tenant, display name and
            // extension.
            labelAlias.Visible = false;
            textBoxAlias.Visible = false;
            checkVoiceEnabled.Visible = false;
            switch (pObjectType)
            {
                    case TenantObjectTypes.DistributionList:
                    labelAlias.Visible = true;
                    textBoxAlias.Visible = true;
                    break;
                    case TenantObjectTypes.NameLookupHandler:
                      checkVoiceEnabled.Visible = true;
                    break;
            }
        }

        private void FormAddObjectToTenant_Load(object sender, EventArgs e)
        {
            // Runs before the form is first shown, so the Shown handler can test the filled list.
            TenantDatabaseFunctions.FillInDropDownWithTenants(comboBoxTenants);
        }

        private void FormAddObjectToTenant_Shown(object sender, EventArgs e)
        {
            // An empty list means no tenant can be chosen, so the user is told and the dialog
            // closes with Cancel.
            if (comboBoxTenants.Items.Count < 1)
            {
                MessageBox.Show("There are no tenants to add handlers to.");
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            // The checks run in order, and the first failure shows a message and leaves the form
            // open for correction; the trim applies only to this test, and the untrimmed text is
            // what gets used later.
            if (string.IsNullOrEmpty(textBoxDisplayName.Text.Trim()))
            {
                MessageBox.Show("A display name is required");
                return;
            }

            if (!ConnectionAdoNetDatabaseFunctions.IsValidExtension(textBoxExtension.Text, 0, true, false))
            {
                MessageBox.Show("Only digits are allowed for extensions");
                return;
            }

            // Alias is required only for distribution lists, the only type whose alias box is
            // visible.
            if (_typeOfObjectToCreate == TenantObjectTypes.DistributionList && string.IsNullOrEmpty(textBoxAlias.Text.Trim()))
            {
                MessageBox.Show("An alias is required");
                return;
            }

            // The tenant's object id comes from the selected combo item; the details call below
            // turns it into the partition id and tenant display name used by every later step.
            var strTenantObjectId = TenantDatabaseFunctions.GetIdFromCurrentComboBoxItem(comboBoxTenants);

            string strMediaSwitchObjectId;
            string strPartitionObjectId;
            string strScheduleSetObjectId;
            string strScheduleObjectId;
            string strSearchSpaceObjectId;
            string strTenantDisplayName;

            // Only the partition id and tenant display name are used below; the other outputs are
            // not read.
            if (!TenantDatabaseFunctions.GetTenantDetails(strTenantObjectId, out strMediaSwitchObjectId, out strPartitionObjectId, out strScheduleSetObjectId,out strScheduleObjectId, out strSearchSpaceObjectId, out strTenantDisplayName))
            {
                // This failure is only logged: the user gets no message box and the form stays
                // open.
                Logger.Log(
                    "Unable to fetch tenant details in FormAddHandlerToTenant using objectID=" + strTenantObjectId, true,
                    true, false, false, true, false, false);
                return;
            }

            string strExistingDisplayName;

            // Uniqueness is checked against the tenant's partition id, and the conflicting
            // object's display name is shown so the user can pick another extension.
            if (GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExtensionExists(textBoxExtension.Text,
                                                                                      strPartitionObjectId,
                                                                                      out strExistingDisplayName))
            {
                MessageBox.Show("Extension is not unique for that tenant - conflict with:" + strExistingDisplayName);
                return;
            }

            Logger.Log(
                string.Format(
                    "Creating new object for tenant. ObjectType=[{0}], Display Name=[{1}] Extension=[{2}]",
                    _typeOfObjectToCreate, textBoxDisplayName.Text, textBoxExtension.Text), true, true, false, false,
                    false, false, false);

            // This blocks a second submit while the background work runs. Each completion method,
            // or a failed template lookup, enables the button again.
            buttonCreate.Enabled = false;

            // Created before the template lookup so that the failure branch below can dispose it;
            // it is shown only after a task has been started.
            _splashScreen = new FrmSplashScreen {SplashLabelText = "  Creating..."};

            // The template is looked up for every object type, though only the call handler path
            // passes it on; an empty result stops creation of any type.
            var strHandlerTemplateObjectId =
                GlobalItems.ServerDatabaseFunctions.GetCallHandlerTemplateFromPartition(strPartitionObjectId);

            if (string.IsNullOrEmpty(strHandlerTemplateObjectId))
            {
                Logger.Log(
                    "Unable to fetch handler template from partition in FormAddHandlerToTenant.cs using PartitionObjectId=" +
                    strPartitionObjectId, true,
                    true, false, false, true, false, false);
                // No Complete method will run on this path, so the button disabled above must be
                // re-enabled here.
                buttonCreate.Enabled = true;
                _splashScreen.Dispose();
                return;
            }

            switch (_typeOfObjectToCreate)
            {
                case TenantObjectTypes.CallHandler:
                    // Each case starts its Add method on a task, so the database work runs off the
                    // UI thread while the splash is modal.
                    System.Threading.Tasks.Task.Factory.StartNew(() => AddCallHandler(textBoxExtension.Text,
                                                                                      textBoxDisplayName.Text,
                                                                                      strHandlerTemplateObjectId, strTenantDisplayName));
                    break;
                case TenantObjectTypes.DistributionList:
                        System.Threading.Tasks.Task.Factory.StartNew(() => AddPublicList(textBoxExtension.Text, textBoxDisplayName.Text, textBoxAlias.Text, strPartitionObjectId,strTenantDisplayName));
                     break;
                    case TenantObjectTypes.NameLookupHandler:
                    System.Threading.Tasks.Task.Factory.StartNew(() => AddNameLookupHandler(textBoxExtension.Text, textBoxDisplayName.Text, strPartitionObjectId,strTenantDisplayName,checkVoiceEnabled.Checked ));
                    break;

                // Any other type breaks into an attached debugger and is logged; no task is
                // started and the splash is not shown.
                default:
                    if (Debugger.IsAttached)
                    {
                        Debugger.Break();
                    }
                    Logger.Log(
                        "(error) invalid _typeOfObjectToCreate passed to buttonCreate_Click on FromAddObjectToTenant.cs:" +
                        _typeOfObjectToCreate, true, true, false,
                        false, true, false, false);
                    return;
            }

            // ShowDialog blocks this handler, while UI messages keep being processed, until a
            // Complete method closes the splash; only then is it disposed.
            _splashScreen.ShowDialog(this);
            _splashScreen.Dispose();
        }

        private void AddCallHandler(string pExtension, string pHandlerDisplayName, string pHandlerTemplateObjectId, string pTenantDisplayName)
        {
            // Names are tenant-prefixed: tenant Acme and handler Sales give Acme_Sales, which is
            // both the name checked for conflicts and the name stored.
            var strHandlerFullDisplayName = pTenantDisplayName + "_" + pHandlerDisplayName;

            int iRecordCount;
            string strExtension;
            string strExistingDisplayName;
            // Only the full name is supplied, with an empty second argument; a true result means a
            // handler with that name was found.
            var bReturn = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FindHandlerByNameOrExtension(strHandlerFullDisplayName, "", out iRecordCount, out strExtension,
                                                                                            out strExistingDisplayName);
            if (bReturn)
            {
                MessageBox.Show("Handler display name conflicts with another handler in the database:" +
                                strExistingDisplayName);
                // The one-character "1" is a marker: the Complete method treats any one-character
                // id as already reported, closing the splash and re-enabling Create without a
                // further message.
                CompleteCallHandlerCreation("1");
                return;
            }

            string strObjectId;
            // strObjectId is whatever AddCallHandler sets; an empty value makes the Complete
            // method report failure.
            GlobalItems.ServerDatabaseFunctions.AddCallHandler(pHandlerTemplateObjectId, strHandlerFullDisplayName, pExtension, out strObjectId,"","");
            CompleteCallHandlerCreation(strObjectId);
        }

        private void CompleteCallHandlerCreation(string pNewHandlerObjectId)
        {
            // Called from the background task, so it first re-enters itself on the UI thread
            // through Invoke and returns; everything below runs only on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new CompleteCallHandlerCreationDelegate(CompleteCallHandlerCreation),
                       new object[] {pNewHandlerObjectId});
                return;
            }

            // Closing the splash releases the ShowDialog in buttonCreate_Click, and Create is
            // re-enabled on every outcome before the result is examined.
            _splashScreen.Close();
            buttonCreate.Enabled = true;
           
            if (string.IsNullOrEmpty(pNewHandlerObjectId))
            {
                MessageBox.Show("Handler creation failed - check log for details.");
                return;
            }
            // A one-character id is the conflict marker from the Add method, whose message has
            // already been shown.
            if (pNewHandlerObjectId.Length == 1)
            {
                return;
            }
            MessageBox.Show("Call handler created");
            // On success the name and extension are cleared so another object can be added to the
            // same selected tenant without reopening the dialog.
            textBoxDisplayName.Text = "";
            textBoxExtension.Text = "";
            return;
        }

        private void AddInterviewHandler(string pExtension, string pHandlerDisplayName,string pPartitionObjectId,string pTenantDisplayName,string pRecipientSubscriberObjectId,string pRecipientListObjectId)
        {
            var strHandlerFullDisplayName = pTenantDisplayName + "_" + pHandlerDisplayName;

            // At least one recipient, a subscriber or a list, must be given; the non-short-circuit
            // & evaluates both tests but gives the same result as && would.
            if (string.IsNullOrEmpty(pRecipientListObjectId) & (string.IsNullOrEmpty(pRecipientSubscriberObjectId)))
            {
                MessageBox.Show("No valid recipient passed to AddInterviewHandler on FormAddObjectToTenant.cs");
                CompleteInterviewHandlerCreation("1");
                return;
            }
            int iRecordCount;
            string strExtension;
            string strExistingDisplayName;
            bool bReturn =
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.FindHandlerByNameOrExtension(
                    strHandlerFullDisplayName, "", out iRecordCount, out strExtension,
                    out strExistingDisplayName);
            if (bReturn)
            {
                MessageBox.Show("Interview Handler display name conflicts with another handler in the database:" +
                                strExistingDisplayName);
                CompleteInterviewHandlerCreation("1");
                return;
            }

            string strObjectId;
            // Unlike the call handler path this takes the partition id rather than a template id,
            // and passes both recipient ids as given.
            GlobalItems.ServerDatabaseFunctions.AddInterviewer(strHandlerFullDisplayName, pExtension, pPartitionObjectId, out strObjectId,pRecipientSubscriberObjectId,pRecipientListObjectId);

            CompleteInterviewHandlerCreation(strObjectId);
        }

        private void CompleteInterviewHandlerCreation(string pNewHandlerObjectId)
        {
            if (InvokeRequired)
            {
                Invoke(new CompleteInterviewHandlerCreationDelegate(CompleteInterviewHandlerCreation),
                       new object[] {pNewHandlerObjectId});
                return;
            }

            _splashScreen.Close();
            buttonCreate.Enabled = true;
           
            if (string.IsNullOrEmpty(pNewHandlerObjectId))
            {
                MessageBox.Show("Handler creation failed - check log for details.");
                return;
            }
            if (pNewHandlerObjectId.Length == 1)
            {
                return;
            }
            MessageBox.Show("Interview handler created");
            textBoxDisplayName.Text = "";
            textBoxExtension.Text = "";
            return;
        }

        private void AddNameLookupHandler(string pExtension, string pHandlerDisplayName, string pPartitionObjectId, string pTenantDisplayName, bool pVoiceEnabled)
        {
            var strHandlerFullDisplayName = pTenantDisplayName + "_" + pHandlerDisplayName;

            int iRecordCount;
            string strExtension;
            string strExistingDisplayName;
            // The conflict search here is the name lookup handler search, run with the
            // tenant-prefixed name and an empty second argument.
            var bReturn = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FindNameLookupHandlerByNameOrExtension(strHandlerFullDisplayName, "", out iRecordCount, out strExtension,
                                                                                            out strExistingDisplayName);
            if (bReturn)
            {
                MessageBox.Show("Handler display name conflicts with another handler in the database:" +
                                strExistingDisplayName);
                CompleteNameLookupHandlerCreation("1");
                return;
            }

            string strObjectId;
            // The voice-enabled choice from the checkbox is passed through unchanged.
            GlobalItems.ServerDatabaseFunctions.AddDirectoryHandler(strHandlerFullDisplayName, pExtension, pPartitionObjectId, pVoiceEnabled, out strObjectId);
            CompleteNameLookupHandlerCreation(strObjectId);
        }

        private void CompleteNameLookupHandlerCreation(string pNewHandlerObjectId)
        {
            if (InvokeRequired)
            {
                Invoke(new CompleteNameLookupHandlerCreationDelegate(CompleteNameLookupHandlerCreation),
                       new object[] {pNewHandlerObjectId});
                return;
            }

            _splashScreen.Close();
            buttonCreate.Enabled = true;
           
            if (string.IsNullOrEmpty(pNewHandlerObjectId))
            {
                MessageBox.Show("Handler creation failed - check log for details.");
                return;
            }
            if (pNewHandlerObjectId.Length == 1)
            {
                return;
            }
            MessageBox.Show("Name lookup handler created");
            textBoxDisplayName.Text = "";
            textBoxExtension.Text = "";
        }


        private void AddPublicList(string pExtension, string pListName, string pListAlias, string pPartitionObjectId, string pTenantDisplayName)
        {
            // Both list name and alias get the tenant prefix: tenant Acme, name Staff and alias
            // staff give Acme_Staff and Acme_staff.
            var strListFullName = pTenantDisplayName + "_" + pListName;
            var strListFullAlias = pTenantDisplayName + "_" + pListAlias;

            int iRecordCount;
            string strExtension;
            string strExistingDisplayName;
            // The alias is checked first and the name second, each with the other search arguments
            // empty; the first conflict found stops creation.
            var bAliasReturn = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FindDistributionListByAliasNameOrExtension(strListFullAlias, "", "", out iRecordCount, out strExtension,
                                                                                            out strExistingDisplayName, false);
            if (bAliasReturn)
            {
                MessageBox.Show("List alias conflicts with another list in the database:" +
                                strExistingDisplayName);
                // The marker goes to CompleteNameLookupHandlerCreation, whose handling of a
                // one-character id matches CompleteListCreation: close the splash and re-enable
                // Create with no further message.
                CompleteNameLookupHandlerCreation("1");
                return;
            }

            var bNameReturn = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FindDistributionListByAliasNameOrExtension("", strListFullName, "", out iRecordCount, out strExtension,
                                                                                out strExistingDisplayName, false);
            if (bNameReturn)
            {
                MessageBox.Show("List name conflicts with another list in the database:" +
                                strExistingDisplayName);
                CompleteNameLookupHandlerCreation("1");
                return;
            }

            string strObjectId;
            // The arguments here run partition, name, alias, extension, in a different order from
            // the handler Add calls.
            GlobalItems.ServerDatabaseFunctions.AddDistributionList(pPartitionObjectId, strListFullName, strListFullAlias,pExtension, out strObjectId);
            CompleteListCreation(strObjectId);
        }
        private void CompleteListCreation(string pNewListObjectId)
        {
            if (InvokeRequired)
            {
                Invoke(new CompleteListCreationDelegate(CompleteListCreation),
                       new object[] {pNewListObjectId});
                return;
            }

            // Same order as the other Complete methods: close the splash, re-enable Create, then
            // report.
            _splashScreen.Close();
            buttonCreate.Enabled = true;
           
            if (string.IsNullOrEmpty(pNewListObjectId))
            {
                MessageBox.Show("List creation failed - check log for details.");
                return;
            }
            if (pNewListObjectId.Length == 1)
            {
                return;
            }
            MessageBox.Show("Public list created");
            // The alias box is not cleared, so it keeps its last value for the next list.
            textBoxDisplayName.Text = "";
            textBoxExtension.Text = "";
        }
    }
}
