/*
 * Wraps one Informix connection for a Windows Forms UI. It runs parameterized queries into
 * readers, data sets and tables, looks up users, handlers and lists by alias, name or extension,
 * fills combo boxes, and builds stored procedure calls as literal SQL text. A procedure call takes
 * three steps: StartNewCommand takes the build lock and opens the call text, the AddCommandParam
 * overloads append name=value pieces, and ExecuteProc or GetProcString closes the text and leads
 * to that lock being released. A shared IfxCommand is guarded by a second lock in the methods that
 * use it, while GetSingleValueFromQuery and the blocking fills create their own commands. Each
 * query path first tries to reopen a connection that is not Open, and the background fills run a
 * blocking fill on a task while a modal splash screen waits and offers a cancel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Diagnostics;
using IBM.Data.Informix;
using Calranex.Utility;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;


namespace Calranex.Unity.Connection
{
    /// <summary>
    /// Disposing an instance also disposes the connection passed to its constructor, so the
    /// instance owns that connection from construction on. Most members use instance state: the
    /// connection, the two locks, the shared command and the background hand-off fields. The static
    /// helpers (IsValidExtension, IntFromBool, GetUniqueColumnForTable and the combo box helpers)
    /// need no instance.
    /// </summary>
    public class ConnectionAdoNetDatabaseFunctions : IDisposable
    {
        /// <summary>
        /// Wait in milliseconds (20 seconds) for either lock in the procedure path and the
        /// shared-command queries; FillDataReader and FillDataTableBlocking use their own 10000 ms
        /// wait. A timed-out wait is logged and reported as a failed result or an empty value,
        /// never as an exception.
        /// </summary>
        private const int LockWaitTimeMs = 20000;
        /// <summary>
        /// One command object reused by CallStoredProc, CallStoredProcNoRet,
        /// GetPrimaryDtmfAccessId, GetAliasOfObject, GetCount, ExecuteNonQuery and FillDataReader.
        /// Each of them clears its parameters and resets its text, type and connection while
        /// holding _lockCommandObject, so nothing set by an earlier call carries over.
        /// </summary>
        private IfxCommand _command = new IfxCommand();
        /// <summary>
        /// Location value used by the local-only options of FillComboBoxWithObjects,
        /// FindUserByAliasOrExtension, FindDistributionListByAliasNameOrExtension and
        /// FetchUserInfoByAliasOrExtension; when it is unset, those filters compare
        /// LocationObjectID against an empty string.
        /// </summary>
        public string PrimaryLocationObjectId { get; set; }
        /// <summary>
        /// Procedure call text under construction, such as "execute procedure p ( a=1,b='x',".
        /// ExecuteProc and GetProcString cut its last character (the final comma, or the space
        /// after "(" when no parameter was added) and then append ")".
        /// </summary>
        private string _commandString;
        /// <summary>
        /// Guards _command and is held only for the span of one execution or fill.
        /// </summary>
        private volatile object _lockCommandObject = new object();
        /// <summary>
        /// Held from StartNewCommand until the call text is executed or handed out, so two threads
        /// cannot interleave parameters in _commandString. Monitor ownership is per thread, so the
        /// thread that called StartNewCommand must also be the one that calls ExecuteProc or
        /// GetProcString.
        /// </summary>
        private volatile object _lockProcBuildObject = new object();
        /// <summary>
        /// Format for every datetime literal appended to procedure text; it stops at whole seconds,
        /// so any fraction of a second in the value is dropped before the "::datetime year to
        /// fraction" cast is applied.
        /// </summary>
        public const string InformixDateFormatString = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Login sent as pAuditAlias on procedure calls that include audit info; it stays empty if
        /// the constructor received a null connection, and an empty value means no pAuditAlias is
        /// sent at all.
        /// </summary>
        private readonly string _netAdoLogin = "";
        private readonly IfxConnection _iFxConnection = null;
        /// <summary>
        /// Used only to tag debug log lines with the server being queried.
        /// </summary>
        private string _serverName;
        private string _greetingsAdministratorRoleObjectId;
        /// <summary>
        /// Role id fetched on first read and cached in the backing field. An empty result is not
        /// cached, so each later read queries again, and logs a no-data error again, until a row is
        /// found.
        /// </summary>
        public string GreetingsAdministratorRoleObjectId
        {
            get
            {
                if (string.IsNullOrEmpty(_greetingsAdministratorRoleObjectId))
                {
                    _greetingsAdministratorRoleObjectId = GetSingleValueFromQuery("SELECT ObjectID FROM vw_role where rolename='Greeting Administrator'");
                }
                return _greetingsAdministratorRoleObjectId;
            }
        }
        /// <summary>
        /// Hand-off fields for the background fills: the worker task writes its result here and the
        /// calling thread reads them after the splash dialog closes. All background fills of this
        /// instance share them, so they hold the result of whichever fill wrote last.
        /// </summary>
        DataSet _backgroundDataSet = new DataSet();
        DataTable _backgroundDataTable = new DataTable();
        DbFetchResult _backgroundReturnValue;
        /// <summary>
        /// Task of the most recent background fill; its Status is checked after a cancelled dialog
        /// to decide whether the fetch is still running and should be abandoned.
        /// </summary>
        private Task _backgroundTask;

        /// <summary>
        /// Owner window for the modal splash shown by the background fills;
        /// FillDataSetSortedColumnNamesBackground sets it to null when the form is disposed or
        /// disposing, so the dialog then opens without an owner.
        /// </summary>
        public Form InvokingForm { get; set; }

        /// <summary>
        /// Lets CloseSplash re-invoke itself on the splash screen's UI thread.
        /// </summary>
        private delegate void CloseSplashDelegate();
        /// <summary>
        /// One splash dialog reused by every background fill; the worker task closes it through
        /// CloseSplash, and that close is what ends the ShowDialog call on the calling thread.
        /// </summary>
        private readonly FrmSplashScreen _splashScreen = new FrmSplashScreen();
        public ConnectionState GetIfxConnectionStatus()
        {
            // Reports Closed when no connection was supplied, so callers need no null check of
            // their own.
            return _iFxConnection == null ? ConnectionState.Closed : _iFxConnection.State;
        }
        /// <summary>
        /// Kinds of object that can own an extension; ExtensionExists picks one from the parent
        /// columns of a row and GetObjectDescription maps each kind to a view and a label.
        /// </summary>
        public enum ObjectsTypesWithExtensions { User, Handler, PublicDistributionList, Contact, Location }

        /// <summary>
        /// A null connection is logged, and the method returns before the form, login and server
        /// name are stored; each method that checks the connection then fails because
        /// CycleDatabaseConnection returns false on null. The connection is stored as given and not
        /// opened here, so a closed one is opened by the first query through
        /// CycleDatabaseConnection.
        /// </summary>
        public ConnectionAdoNetDatabaseFunctions(IfxConnection pIFxConnectionToUse, string pNetAdoLogin, Form pInvokingForm, string pServerName = "")
        {
            _iFxConnection = null;
            if (pIFxConnectionToUse == null) { Logger.Log("Error - Empty IfxConnection object passed into ConnectionAdoNetDatabaseFunctions create", true, true, false); return; }
            _iFxConnection = pIFxConnectionToUse;
            InvokingForm = pInvokingForm;
            _netAdoLogin = pNetAdoLogin;
            _serverName = pServerName;
        }
        /// <summary>
        /// Disposes the background data set, the connection passed in, the splash screen and the
        /// shared command, only on the explicit Dispose path; there is no finalizer path that does
        /// work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_backgroundDataSet != null) { _backgroundDataSet.Dispose(); }
                if (_iFxConnection != null) { _iFxConnection.Dispose(); }
                _splashScreen.Dispose();
                _command.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes and reopens the connection after a lost link and returns true only when the state
        /// afterwards is Open. Any exception from Close or Open is logged and returned as false,
        /// and a null connection returns false after the warning is logged. Every query entry point
        /// calls this when it finds the connection missing or not Open, so one reconnect attempt is
        /// made per call.
        /// </summary>
        private bool CycleDatabaseConnection()
        {
            Logger.Log("(warning) attempting to reconnect via ODBC - connection has been lost", true, true, false, false);
            
                if (_iFxConnection == null) { return false; }
                try
                {
                    // Close runs first so Open is never called on a connection still in an open or
                    // broken state.
                    _iFxConnection.Close();
                    _iFxConnection.Open();  //cycle the connection
                }
                catch (Exception lException)
                {
                    Logger.Log("(error) failed to reestablish database connectivity in CycleDatabaseConnection:"+lException, true, true, false, false);
                    return false;
                }
                return _iFxConnection.State == ConnectionState.Open;
        }

        /// <summary>
        /// Builds the text stored in DbFetchResult.SQLQuery for error reports: the query followed
        /// by one indented line per bound parameter. Parameters in this class are created with an
        /// empty name, so a query with one value "abc" yields the query, a "Parameters:" line, and
        /// "     = abc" (four spaces, the empty name, then " = "). Procedure text from
        /// StartNewCommand carries its values inline and the shared command's parameters are
        /// cleared, so it gets no parameter section.
        /// </summary>
        private string GetFullSQLQueryWithParams(string pBaseSqlQuery,IfxCommand pCommand,string pIndentString="    ")
        {
            var lReturn = pBaseSqlQuery;

            if (pCommand.Parameters.Count > 0)
            {
                lReturn += Environment.NewLine + "Parameters:" + Environment.NewLine;

                foreach (IfxParameter lparam in pCommand.Parameters)
                {
                    lReturn += String.Format("{0}{1} = {2}{3}", pIndentString,lparam.ParameterName, lparam.Value,Environment.NewLine);
                }
            }

            return lReturn;
        }

        /// <summary>
        /// Reads one configuration value by full name through a parameterized query. An empty name
        /// logs an error and returns "" without touching the database. A name with no row also
        /// returns "" (GetSingleValueFromQuery's default no-data string) after an error is logged,
        /// so a missing item and an empty value look the same to callers.
        /// </summary>
        public string GetConfigurationString(string pFullConfigurationItemName)
        {
            if (String.IsNullOrEmpty(pFullConfigurationItemName)) {

                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) empty full name value passed into GetConfigurationString on ConnectionADONETDatabaseFunctions", true, true, false, false);
                return "";
            }

            Logger.Log("[debug] GetConfigurationString param pFullConfigurationItemName=" + pFullConfigurationItemName, true, false, true, true);

            return GetSingleValueFromQuery("SELECT Value FROM vw_Configuration WHERE FullName=?", false, "", pFullConfigurationItemName);
        }

        /// <summary>
        /// Runs csp_allocatevoicefile with audit parameters and returns column 0 of its first row
        /// as the new file name. A failed StartNewCommand, a failed execution, or a procedure that
        /// returns no row all give "", the last two after an error is logged.
        /// </summary>
        public string GetRemoteFileName()
        {
            if (!StartNewCommand("csp_allocatevoicefile")) { return "";}

            string lnewFileName;
            var lResult = ExecuteProc(out lnewFileName);
            if (!lResult.Successful)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) failure fetching remote file name in GetRemoteFileName on ConnectionADONETDatabaseFunctions:"+lResult.ErrorDetails, true, true, false, false);
                return "";
            }

            return lnewFileName;
        }

        /// <summary>
        /// True only when the file's TimeDeleted parses as a date at or before the current local
        /// time. No row (logged as an error by GetSingleValueFromQuery), a NULL TimeDeleted (which
        /// ToString turns into ""), an unparsable value, or a future time all return false.
        /// </summary>
        public bool IsStreamFileMarkedDeleted(string pStreamFileName)
        {
            string lsql = "SELECT TimeDeleted FROM vw_StreamFile WHERE FileName=?";

            string ltimedeletedval;
            ltimedeletedval = GetSingleValueFromQuery(lsql, false, "", pStreamFileName);
            if (ltimedeletedval.Length==0)
            {
                return false;
            }

            DateTime ldt;
            if (!DateTime.TryParse(ltimedeletedval, out ldt))
            {
                Logger.Log("(error) converting date in IsStreamFileMarkedDeleted:" + ltimedeletedval, true, true, false, false);
                if (Debugger.IsAttached) { Debugger.Break(); }
                return false;
            }

            // CompareTo works on ticks with no time zone adjustment, and a time equal to now
            // counts as deleted because the test is <= 0.
            if (ldt.CompareTo(DateTime.Now)<= 0)
            {
                //object has been deleted
                return true;
            }

            //object has not been deleted
            if (Debugger.IsAttached) { Debugger.Break(); } //should not happen
            return false;
        }

        /// <summary>
        /// Static check usable without a connection. Null or empty input returns pAllowBlank;
        /// otherwise the value is trimmed, must be at least pMinimumDigits characters long, and
        /// must parse as a non-negative Int64. Examples: "0042" passes as 42; "12a" and "-5" fail;
        /// with pMinimumDigits 4, "123" fails on length before parsing. Message boxes explain a
        /// failure only when pDisplayErrorReasons is true, and null or empty input never shows one.
        /// </summary>
        public static bool IsValidExtension(string pExtension, int pMinimumDigits = 0, bool pAllowBlank = true, bool pDisplayErrorReasons = false)
        {
            if (String.IsNullOrEmpty(pExtension)) { if (pAllowBlank) { return true; } else { return false; } }

            // Whitespace-only input is not blank to IsNullOrEmpty, so it reaches this trim; with
            // pMinimumDigits 0 it then returns true on the next line regardless of pAllowBlank,
            // and with a larger minimum it fails the length test.
            pExtension = pExtension.Trim();
            if (pExtension.Length < pMinimumDigits) { if (pDisplayErrorReasons) { MessageBox.Show("Extensions must be at least " + pMinimumDigits + " digits in length"); } return false; }
            if (pExtension.Length== 0 && pMinimumDigits==0) { return true; }

            long lExtensionNumber;
            // Int64.TryParse with default styles accepts a leading sign, so "+7" parses and passes
            // while "-7" parses and is then rejected by the sign test; digits beyond the Int64
            // range fail here and get the numbers-only message.
            if (!Int64.TryParse(pExtension, out lExtensionNumber))
            {
                if (pDisplayErrorReasons) { MessageBox.Show("Only numbers are allowed for the extension number"); }
                return false;
            }

            if (lExtensionNumber < 0)
            {
                if (pDisplayErrorReasons) { MessageBox.Show("Only non negative numbers are allowed for the extension number"); }
                return false;
            }

            return true;
        }


        /// <summary>
        /// Maps true to 1 and false to 0 for integer-typed database flags.
        /// </summary>
        public static int IntFromBool(bool pBool)
        {
            if (pBool){return 1;}
            return 0;
        }

        /// <summary>
        /// Turns a call action id into display text. Most actions map to fixed strings; the
        /// alternate-number action looks up the transfer number by menu entry, and the goto action
        /// branches on the lowercased conversation name, some names querying the destination
        /// object's view for its name. Unknown ids or names are logged and come back as "(error)
        /// ..." text, never as an exception, so callers can show the result as is.
        /// </summary>
        public string GetActionDescription(string pConversationName, int pAction, string pDestinationObjectId,
            string pMenuEntryObjectId)
        {
            switch (pAction)
            {
                case (int) CallActionType.CaIgnoreKey:
                    return "Ignore Key";
                case (int) CallActionType.CaHangUp:
                    return "Hang Up";
                case (int) CallActionType.CaTakeMessage:
                    return "Take Message";
                case (int) CallActionType.CaSkipGreeting:
                    return "Skip Greeting";
                case (int) CallActionType.CaRepeatGreeting:
                    return "Repeat Greeting";
                case (int) CallActionType.CaRouteFromNextCallRoutingRule:
                    return "Route from next call routing rule";
                case (int) CallActionType.CaTransferToAlternateContactNumber:
                    // An empty result, including no matching row, shows the "[EMPTU]" placeholder
                    // in place of a number.
                    string lNumber = GetSingleValueFromQuery("SELECT TransferNumber FROM vw_AlternateContactNumber WHERE MenuEntryObjectID=?", false, "", pMenuEntryObjectId);
                    if (lNumber.Length == 0) { lNumber = "[EMPTU]"; }
                    return "Transfer to alternate contact number:" + lNumber;
                case (int)CallActionType.CaGoto:
                    // Tested before ToLower so a null name returns an error string instead of
                    // throwing.
                    if (String.IsNullOrEmpty(pConversationName))
                    {
                        return "(error) invalid empty conversaton name passed to GetActionDescription on ConnectionADONETDatabaseFunctions";
                    }

                    // The comparison is on the lowercased name, so "SubSignIn" and "subsignin"
                    // give the same text.
                    switch (pConversationName.ToLower())
                    {
                        case "subsignin":
                            return "Route to user sign in";
                        case "greetingsadministrator":
                            return "Route to Greetings administrator";
                        case "convhotelcheckedout":
                            return "Route to checked out hotel guest conversation";
                        case "convcvmmboxreset":
                            return "Route to Community Voice Mail box reset";
                        case "avconvsystemtransfer":
                        case "subsystransfer":
                            return "Route to user system transfer";
                        case "systemtransfer":
                            return "Route to system transfer";
                        case "avconveasysignin":
                        case "easysignin":
                            return "Route to easy subscriber sign in";
                        case "transferaltcontactnumber":
                            return "Alternate contact number";
                        case "broadcastmessageadministrator":
                            return "Broadcast message administrator";
                        case "ad":
                            // pFailIfNoData is true, so a missing destination row comes back
                            // unsuccessful and becomes "Invalid Link!" before Rows[0] is read.
                            var lquery = "SELECT DisplayName, DTMFAccessID FROM vw_DirectoryHandler WHERE ObjectID=?";
                            System.Data.DataSet lDataSet;
                            var lresult = FillDataSetBlocking(lquery, out lDataSet, true, pDestinationObjectId);
                            if (!lresult.Successful) { return "Invalid Link!"; }
                            return "Route to name lookup handler:" + lDataSet.Tables[0].Rows[0]["DisplayName"];

                        case "phtransfer":
                            lquery = "SELECT DisplayName, Recipient_SubscriberObjectID, isPrimary FROM vw_CallHandler WHERE ObjectID=?";
                            lresult = FillDataSetBlocking(lquery, out lDataSet, true, pDestinationObjectId);
                            if (!lresult.Successful) { return "Invalid Link!"; }
                            // isPrimary is read as a 16-bit integer; when it is nonzero the text
                            // names the subscriber found through Recipient_SubscriberObjectID
                            // rather than the handler itself.
                            if ((Int16)lDataSet.Tables[0].Rows[0]["isPrimary"] != 0)
                            {
                                // No subscriber row gives "" after a logged error, which falls to
                                // the "(empty)" wording below.
                                var lDisplayName = GetSingleValueFromQuery("SELECT DisplayName from vw_Subscriber WHERE ObjectId=?", false, "", lDataSet.Tables[0].Rows[0]["Recipient_SubscriberObjectID"].ToString());

                                string lReturnValue;
                                if (lDisplayName.Length > 0)
                                {
                                    lReturnValue = "Ring phone for subscriber:"+lDisplayName;
                                }
                                else
                                {
                                    lReturnValue = "Ring phone for subscriber: (empty)";
                                }
                                return lReturnValue;
                            }

                            return "Ring phone for call handler=" + lDataSet.Tables[0].Rows[0]["DisplayName"];
                        case "phgreeting":
                            lquery = "SELECT DisplayName, isPrimary, Recipient_SubscriberObjectID FROM vw_CallHandler WHERE ObjectID=?";
                            lresult = FillDataSetBlocking(lquery, out lDataSet, true, pDestinationObjectId);
                            if (!lresult.Successful) { return "Invalid Link!"; }
                            // Same nonzero isPrimary split as the phtransfer case, with greeting
                            // wording in place of ring wording.
                            if ((Int16)lDataSet.Tables[0].Rows[0]["isPrimary"] != 0)
                            {
                                var lDisplayName = GetSingleValueFromQuery("SELECT DisplayName from vw_Subscriber WHERE ObjectId=?", false, "", lDataSet.Tables[0].Rows[0]["Recipient_SubscriberObjectID"].ToString());

                                string lReturnValue;
                                if (lDisplayName.Length > 0)
                                {
                                    lReturnValue = "Send to greeting for subscriber:" + lDisplayName;
                                }
                                else
                                {
                                    lReturnValue = "Send to greeting for subscriber: (empty)";
                                }
                                return lReturnValue;
                            }

                            return "Send to greeting for call handler=" + lDataSet.Tables[0].Rows[0]["DisplayName"];

                        case "phinterview":
                        case "chinterview":
                            // Suppresses the no-data error and uses "Invalid Link!" as the name
                            // when no interview handler row matches, so the result reads "Send to
                            // interviewer:Invalid Link!".
                            var lInterviewName = GetSingleValueFromQuery("SELECT DisplayName FROM vw_InterviewHandler WHERE ObjectID=?", true, "Invalid Link!", pDestinationObjectId);
                            return "Send to interviewer:" + lInterviewName;
                        default:
                            if (Debugger.IsAttached) { Debugger.Break(); }
                            Logger.Log("(error) unknown conversation name encountered in ConstructActionDescription on ConnectionADONETDatabaseFunctions:"+pConversationName, true,true, false, false);
                            return "(error) invalid conversation name:" + pConversationName;
                    }
                default:
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    Logger.Log("(error) unknown action ID encountered in ConstructActionDescription on ConnectionADONETDatabaseFunctions:"+pAction, true,true,false,false);
                    return "(error) invalid action ID:"+pAction;
            }
        }

        /// <summary>
        /// Static lookup of the key columns for a table or view name, matched case-insensitively.
        /// Example: "VW_Greeting" lowercases to "vw_greeting" and returns callhandlerobjectid and
        /// greetingtype. The tbl_ and vw_ spellings of the same object usually share one case.
        /// Unlisted names return the single column "objectid"; a null or empty name returns an
        /// empty list after logging.
        /// </summary>
        public static List<string> GetUniqueColumnForTable(string pTableName)
        {
            List<string> lReturnList= new List<string>();
            if (String.IsNullOrEmpty(pTableName))
            {
                Logger.Log("(error) empty pTableName passed to GetUniqueColumnForTable on ConnectionODBCDatabaseFunctons",true,true,false,false);
                return lReturnList;
            }
            switch (pTableName.ToLower())
            {
                //tables
                case "tbl_broadcastmessagerecipient":
                case "vw_broadcastmessagerecipient":
                    lReturnList.Add("BroadcastMessageObjectID");
                    lReturnList.Add("SubscriberObjectID");
                    break;
                case "tbl_callactionparentobjectmap":
                case "vw_callactionparentobjectmap":
                    lReturnList.Add("LocalizationKey");
                    break;
                case "tbl_conversation":
                case "vw_conversation":
                    lReturnList.Add("ConversationName");
                    break;
                case "tbl_directoryhandlerpromptstreamfile":
                case "vw_directoryhandlerpromptstreamfile":
                    lReturnList.Add("StreamFileObjectID");
                    break;
                case "tbl_dispatchmessage":
                    lReturnList.Add("MessageObjectID");
                    break;
                case "tbl_externalserviceserver":
                case "vw_externalserviceserver":
                    lReturnList.Add("ExternalServiceObjectID");
                    break;
                case "tbl_greeting":
                case "vw_greeting":
                case "vw_greetingdisplay":
                    lReturnList.Add("callhandlerobjectid");
                    lReturnList.Add("greetingtype");
                    break;
                case "tbl_greetingstreamfile":
                case "vw_greetingstreamfile":
                    lReturnList.Add("StreamFileObjectID");
                    break;
                case "tbl_hospitalityguest":
                case "vw_hospitalityguest":
                    lReturnList.Add("GuestID");
                    break;
                case "tbl_installedlanguage":
                case "vw_installedlanguage":
                    lReturnList.Add("LanguageCode");
                    lReturnList.Add("LanguageType");
                    break;
                case "tbl_interviewquestion":
                case "vw_interviewquestion":
                    lReturnList.Add("interviewhandlerobjectid");
                    lReturnList.Add("questionnumber");
                    break;
                case "tbl_languagemap":
                case "vw_languagemap":
                    lReturnList.Add("LanguageCode");
                    break;
                case "tbl_localizedtext":
                case "vw_localizedtext":
                    lReturnList.Add("localizationKey");
                    break;
                case "tbl_loggerjavamapping":
                case "vw_loggerjavamapping":
                    lReturnList.Add("classes");
                    lReturnList.Add("flag");
                    break;
                case "tbl_mailboxmap":
                case "vw_mailboxmap":
                    lReturnList.Add("UserObjectID");
                    break;
                case "tbl_mediaportconfigstate":
                    lReturnList.Add("mediaportObjectID");
                    break;
                case "tbl_mediaportgroupconfigstate":
                    lReturnList.Add("MediaPortGroupObjectID");
                    break;
                case "tbl_notificationrulecriteria":
                case "tbl_notificationruleevent":
                case "vw_notificationrulecriteria":
                case "vw_notificationruleevent":
                    lReturnList.Add("NotificationRuleObjectID");
                    break;
                case "tbl_personalcontactphone":
                case "vw_personalcontactphone":
                case "vw_personalcontactphonenumber":
                    lReturnList.Add("personalContactObjectID");
                    break;
                case "tbl_postgreetingrecordingstreamfile":
                case "vw_postgreetingrecordingstreamfile":
                    lReturnList.Add("StreamFileObjectID");
                    break;
                case "tbl_privilegeoperationmap":
                    lReturnList.Add("ID");
                    break;
                case "tbl_roleprivilegemap":
                    lReturnList.Add("RoleObjectID");
                    lReturnList.Add("PrivalegeObjectID");
                    break;
                case "tbl_schedulesetmembermap":
                case "vw_schedulesetmembermap":
                    lReturnList.Add("ScheduleSetObjectID");
                    break;
                case "tbl_schemainformation":
                case "vw_schemainformation":
                    lReturnList.Add("product");
                    break;
                case "tbl_subscribertimelastcall":
                case "vw_subscribertimelastcall":
                    lReturnList.Add("SubscriberObjectID");
                    break;
                case "tbl_taskcontext":
                    lReturnList.Add("Name");
                    lReturnList.Add("TaskPeriodicObjectID");
                    break;
                case "tbl_taskdefinition":
                    lReturnList.Add("name");
                    break;
                case "tbl_timezone":
                case "vw_timezone":
                    lReturnList.Add("tzname");
                    break;
                case "tbl_transferoption":
                case "vw_transferoption":
                case "vw_transferoptiondisplay":
                    lReturnList.Add("CallHandlerObjectID");
                    lReturnList.Add("TransferOptionType");
                    break;
                case "tbl_usercredentialhistory":
                case "vw_usercredentialhistory":
                    lReturnList.Add("UserObjectID");
                    lReturnList.Add("CredentialType");
                    lReturnList.Add("ChangeID");
                    break;
                //views
                case "vw_chk_mediaport_portsneedrestart":
                    lReturnList.Add("VMSServerObjectID");
                    break;
                case "vw_chk_mediaportgroup_nommwinoffcodes":
                    lReturnList.Add("displayname");
                    break;
                case "vw_chk_mediaswitch_nomwi":
                case "vw_chk_mediaswitch_noportsanswer":
                case "vw_chk_mediaswitch_noportsnotification":
                case "vw_chk_mediaswitch_noportstrap":
                    lReturnList.Add("mediaswitchObjectID");
                    break;
                case "vw_configuration_advsetting_api":
                case "vw_configuration_advsetting_conversations":
                case "vw_configuration_advsetting_cpca":
                case "vw_configuration_advsetting_ethicalfirewall":
                case "vw_configuration_advsetting_exceptions":
                case "vw_configuration_advsetting_externalservices":
                case "vw_configuration_advsetting_gax":
                case "vw_configuration_advsetting_groupware":
                case "vw_configuration_advsetting_ldap":
                case "vw_configuration_advsetting_messaging":
                case "vw_configuration_advsetting_networking":
                case "vw_configuration_advsetting_reports":
                case "vw_configuration_advsetting_rss":
                case "vw_configuration_advsetting_sa":
                case "vw_configuration_advsetting_securemessaging":
                case "vw_configuration_advsetting_speechtotext":
                case "vw_configuration_advsetting_srm":
                case "vw_configuration_advsetting_systemsetup":
                case "vw_configuration_advsetting_telephony":
                case "vw_configuration_advsetting_throttle":
                case "vw_configuration_advsetting_trap":
                case "vw_configuration_logmgr":
                case "vw_configurationvalue":
                    lReturnList.Add("FullName");
                    break;
                case "vw_currentprivileges":
                    lReturnList.Add("operationname");
                    lReturnList.Add("UserObjectID");
                    break;
                case "vw_dbinfo":
                    lReturnList.Add("name");
                    break;
                case "vw_feedercontactobjects":
                case "vw_feederlistobjects":
                case "vw_feederpartitionobjects":
                case "vw_feedersearchspaceobjects":
                case "vw_feederuserobjects":
                    lReturnList.Add("usn");
                    break;
                case "vw_ipaddressaccesslist_composite":
                    lReturnList.Add("smtpserverobjectid");
                    break;
                case "vw_licensecount":
                    lReturnList.Add("tagname");
                    break;
                case "vw_mailbox":
                case "vw_mailboxcos":
                    lReturnList.Add("MailboxID");
                    break;
                case "vw_mediaport_summarybyvmsserver":
                    lReturnList.Add("VMSServerObjectID");
                    break;
                case "vw_mediaport_usingmediaremoteservice":
                case "vw_mediaportconfigstate":
                    lReturnList.Add("MediaPortObjectID");
                    break;
                case "vw_mediaportgroup_resetrequest":
                    lReturnList.Add("MediaPortGroupObjectID");
                    break;
                case "vw_mediaswitch_portsanswerbyvmserver":
                case "vw_mediaswitch_portsmwibyvmserver":
                case "vm_mediaswitch_portsnotificationbyvmsserver":
                case "vm_mediaswitch_portstrapbyvmsserver":
                    lReturnList.Add("MediaSwitchObjectID");
                    break;
                case "vw_notificationallactivedevices":
                    lReturnList.Add("SubscriberObjectID");
                    lReturnList.Add("DeviceDisplayName");
                    break;
                case "vw_roleprivilegemap":
                    lReturnList.Add("Privilegeobjectid");
                    lReturnList.Add("RoleObjectID");
                    break;
                case "vw_smtpaddressdup":
                case "vw_smtpaddressunresolvable":
                    lReturnList.Add("smtpaddress");
                    break;
                case "vw_subscribercalendarcache":
                    lReturnList.Add("subscriberobjectid");
                    break;
                case "vw_subscriberdependency":
                    lReturnList.Add("DependentEntityObjectID");
                    lReturnList.Add("DependencyType");
                    break;
                case "vw_subscriberpolicy":
                    lReturnList.Add("Alias");
                    break;
                case "vw_dbspaces":
                    lReturnList.Add("name");
                    break;
                case "vw_tableinformation":
                case "vw_taskcontext":
                case "vw_taskdefinition":
                    lReturnList.Add("name");
                    break;
                case "vw_taskdefinitionresult_admin":
                    lReturnList.Add("taskResultObjectID");
                    break;
                case "vw_usermailboxmap":
                    lReturnList.Add("userObjectID");
                    break;
                case "vw_userprimarysmtpaddress":
                    lReturnList.Add("userObjectID");
                    break;
                // These three views return an empty list, unlike the default, so callers get no
                // key column for them.
                case "vw_directorystatus":
                break;
                case "vw_subscriberexternalservicemap_nocos_mbxsynch":
                break;
                case "vw_subscriberexternalservicemap_nocos_tts":
                break;
                default:
                    // Unlisted names fall back to objectid, e.g. "tbl_anything" yields a list
                    // holding only "objectid".
                    lReturnList.Add("objectid");
                    break;
            }
            return lReturnList;
        }

        /// <summary>
        /// Closes the splash from any thread. Called from the background task, InvokeRequired is
        /// true and the call is marshalled to the splash's UI thread with Invoke, which blocks the
        /// task until the close has run. Closing the modal dialog there ends the ShowDialog call
        /// that the background fill methods are waiting on.
        /// </summary>
        private void CloseSplash()
        {
            if (_splashScreen == null) { return; }

            if (_splashScreen.InvokeRequired)
            {
                _splashScreen.Invoke(new CloseSplashDelegate(CloseSplash));
            }
            else { _splashScreen.Close(); }
        }

        /// <summary>
        /// Case-insensitive existence check: the input is lowercased in C# and compared with
        /// fn_tolower of the stored name. GetCount returns 0 on any failure, so a database error
        /// reads as "does not exist".
        /// </summary>
        public bool ConnectionConversationNameExists(string pConversationName)
        {
            var lCount = GetCount("SELECT COUNT(*) FROM vw_Conversation WHERE fn_tolower(ConversationName)=?",
                pConversationName.ToLower());
            return lCount > 0;
        }

        /// <summary>
        /// Clears the combo box and fills it with ConnectionObject items built from an id column
        /// and a display column of the given view. The view, column names and where clause are
        /// spliced into the SQL text, while the location value is bound as a parameter. The
        /// optional default item carries an empty ObjectId and goes first, so
        /// SetSelectedComboBoxItemById with "" selects it.
        /// </summary>
        public void FillComboBoxWithObjects(ComboBox pComboBox, string pViewName, string pDisplayStringColumnName,
            string pUniqueIdColumnName, bool pLocalOnly = true, string pWhereClause = "", string pDefaultItemDescription = "")
        {
            if (pComboBox == null)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                return;
            }

            pComboBox.Items.Clear();

            if (pDefaultItemDescription.Length > 0)
            {
                var lDefaultItem = new ConnectionObject(pDefaultItemDescription, "");
                pComboBox.Items.Add(lDefaultItem);
            }

            // Aliasing the columns as ObjectID and DisplayName lets the loop below read any view
            // by the same two names.
            string lsql= "SELECT " + pUniqueIdColumnName + " as ObjectID, " + pDisplayStringColumnName +
                         " as DisplayName FROM " + pViewName;

            if (!String.IsNullOrEmpty(pWhereClause)) { lsql +=" WHERE " + pWhereClause; }

            var lParams = new List<object>();
            if (pLocalOnly)
            {
                // Joins the location test with WHERE or AND depending on whether a caller clause
                // exists; e.g. clause "IsTemplate=0" gives "... WHERE IsTemplate=0 AND
                // LocationObjectID=?".
                lsql += (String.IsNullOrEmpty(pWhereClause) ? " WHERE " : " AND ") + "LocationObjectID=?";
                lParams.Add(PrimaryLocationObjectId ?? "");
            }

            // pFailIfNoData is false, so the reader is still before its first row and the Read
            // below lands on row one.
            var lFetchResult = FillDataReader(lsql, out IfxDataReader lReader, false, lParams.ToArray());
            if (!lFetchResult.Successful)
            {
                Logger.Log("(error) Fetching data in FillComboBoxWithObjects on ConnectionADONETDatabaseFunctions with query=" +
                    lsql + "\nError=" + lFetchResult.ErrorDetails, true, true, false, false);
            }

            // After a failed fetch lReader is null, so this path also logs "No objects found"
            // after the fetch error above.
            if (lReader != null && lReader.Read())
            {
                do
                {
                    var lItem = new ConnectionObject(lReader["DisplayName"].ToString(), lReader["ObjectID"].ToString());
                    pComboBox.Items.Add(lItem);
                } while (lReader.Read());
                // Index 0 is the default item when one was added, otherwise the first row from the
                // query. When no rows come back, no index is set even if a default item was added.
                pComboBox.SelectedIndex = 0;
            }
            else
            {
                Logger.Log(
                    "(error)  No objects found in FillComboBoxWithObjects on ConnectionADONETDatabaseFunctions using query=" + lsql
                    , true, true, false, false);
            }

            // FillDataReader has already released the command lock by the time it returns, so only
            // the reader itself is closed here.
            if (lReader != null) { lReader.Close(); }
        }

        /// <summary>
        /// Returns the ObjectId of the selected ConnectionObject, or "" for a null box, an empty
        /// box, no selection, a selected item that is not a ConnectionObject, or the default item.
        /// Called off the UI thread, InvokeRequired is true and it returns "" without reading the
        /// control.
        /// </summary>
        public static string GetIdFromCurrentComboBoxItem(ComboBox pComboBox)
        {
            if (pComboBox == null)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) NULL reference for ComboBox passed to GetIDFromCurrentComboBoxItem on ConnectionADONETDatabaseFunctions", true, true, false, false);
                return "";
            }

            if (pComboBox.InvokeRequired)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                return "";
            }

            if (pComboBox.Items.Count < 1) {  return ""; }

            var lcurrent = pComboBox.SelectedItem as ConnectionObject;
            if (lcurrent == null)
            {
                Logger.Log("(error) pulling ObjectId from the currently selected item from ComboBox: " + pComboBox.Name + " in GetIDFromCurrentComboBoxItem on ConnectionADONETDatabaseFunctions", true, true, false, false);
                return "";
            }

            return lcurrent.ObjectId;
        }

        /// <summary>
        /// Selects the first item whose ObjectId equals pUniqueId by ordinal, case-sensitive
        /// comparison and returns true. It returns false when nothing matches, leaving the
        /// selection as it was; a null id matches nothing and items that are not ConnectionObject
        /// are skipped.
        /// </summary>
        public static bool SetSelectedComboBoxItemById(ComboBox pComboBox, string pUniqueId) 
        {
            if (pComboBox == null) {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) NULL reference for ComboBox passed to SetSelectedComboBoxItemById on ConnectionADONETDatabaseFunctions", true, true, false, false, true); return false;
            }
            if (pComboBox.Items.Count < 1) {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) Empty ComboBox passed to SetSelectedComboBoxItemById on ConnectionADONETDatabaseFunctions", true, true, false, false, true);
                return false;
            }

            foreach (var item  in pComboBox.Items)
            {
                var lcomboObject= item as ConnectionObject;
                if (lcomboObject == null) {continue;}
                if (lcomboObject.ObjectId.Equals(pUniqueId))
                {
                    pComboBox.SelectedItem = item;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same search as SetSelectedComboBoxItemById but returns the item's display text through
        /// ConnectionObject.ToString without changing the selection; "" when nothing matches.
        /// </summary>
        public static string GetComboBoxDisplayNameByItemId(ComboBox pComboBox, string pUniqueId)
        {
            if (pComboBox == null)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) NULL reference for ComboBox passed to GetComboBoxDisplayNameByItemId on ConnectionADONETDatabaseFunctions", true, true, false, false, true); return "";
            }
            if (pComboBox.Items.Count < 1)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) Empty ComboBox passed to GetComboBoxDisplayNameByItemId on ConnectionADONETDatabaseFunctions", true, true, false, false, true);
                return "";
            }

            foreach (var item  in pComboBox.Items)
            {
                var lcomboObject= item as ConnectionObject;
                if (lcomboObject == null) {continue;}
                if (lcomboObject.ObjectId.Equals(pUniqueId))
                {
                    return lcomboObject.ToString();
                }
            }

            return "";
        }

        /// <summary>
        /// First step of a procedure call. It needs an open connection (trying one reconnect), then
        /// takes _lockProcBuildObject for up to LockWaitTimeMs and starts the text as "execute
        /// procedure name ( ". With audit info on, the login and Logger.ApplicationName are added
        /// as pAuditAlias and pAuditComponent. A false return means no lock was taken, and the
        /// caller must not go on to ExecuteProc.
        /// </summary>
        public bool StartNewCommand(string pProcedureName, bool pIncludeAuditInfo = true)
        {
            if (string.IsNullOrEmpty(pProcedureName))
            {
                Logger.Log("(error) empty procedure name passed to StartNewCommand on ConnectionADONETDatabaseFunctions", true, true, false, false);
                return false;
            }

            if (_iFxConnection == null || _iFxConnection.State != ConnectionState.Open)
            {
                if (!CycleDatabaseConnection())
                {
                    Logger.Log("(error) IfxConnection is not active or attached in StartNewCommand on ConnectionADONETDatabaseFunctions", true, true, false, false);
                    return false;
                }
            }
            // Monitor Locking the role that allows this db call only to set of data and up the procbuilding objects.
                if (!Monitor.TryEnter(_lockProcBuildObject, LockWaitTimeMs))
                {
                    Logger.Log("(error) Could not get lock to db access in StartNewCommand", true, true, false, false);
                    return false;
                }
                // From here the build lock is held; it is released only through ExecuteProc
                // (inside CallStoredProc or CallStoredProcNoRet) or GetProcString. The trailing
                // space after "(" is what ExecuteProc trims when no parameter gets added, which
                // yields "()".
                _commandString = "execute procedure " + pProcedureName.Trim() + " ( ";

                if (pIncludeAuditInfo)
                {
                    // Both audit values go through the string overload as VarChar, so they become
                    // quoted literals; an empty login is skipped there, and then no pAuditAlias
                    // appears in the call.
                    AddCommandParam("pAuditAlias", IfxType.VarChar, _netAdoLogin);
                    AddCommandParam("pAuditComponent", IfxType.VarChar, Logger.ApplicationName);
                }
            
            return true;
        }

        /// <summary>
        /// String-valued overload; each accepted value appends "name=literal," to _commandString.
        /// Null or empty values append nothing (logged at debug level), and the text "NULL" in any
        /// letter case appends name=NULL. Values that fail to parse for a numeric or date type are
        /// logged and dropped rather than failing the call, so the procedure then runs without that
        /// argument.
        /// </summary>
        public void AddCommandParam(string pParamName, IfxType pIfxType, string pValue, bool pAddOnlyIfNonZero=false)
        {
            if (String.IsNullOrEmpty(pParamName)) { Logger.Log("(error) empty pParamName passed to AddCommandParam in ConnectionADONETDatabaseFunctions", true, true, false, false);return; }
            if (String.IsNullOrEmpty(pValue)) { Logger.Log("[debug] empty pValue passed to AddCommandParam in ConnectionADONETDatabaseFunctions", true, true, false, true); return; }

            // Case-insensitive, so "null", "Null" and "NULL" all send SQL NULL and never a quoted
            // string.
            if (string.Compare("NULL", pValue, true) == 0) { _commandString = _commandString + pParamName + "=NULL,"; return; }

            switch (pIfxType)
            {
                case IfxType.SmallInt:
                case IfxType.Integer:
                case IfxType.BigInt:
                    long lvalue;
                    // Rejects text that is not an Int64, and for SmallInt and Integer any value
                    // outside the Int32 range; e.g. "3000000000" is accepted as BigInt but dropped
                    // as Integer.
                    if (!Int64.TryParse(pValue.Trim(), out lvalue) || (pIfxType != IfxType.BigInt && (lvalue > Int32.MaxValue || lvalue < Int32.MinValue)))
                    {
                        if (Debugger.IsAttached) { Debugger.Break(); }
                        Logger.Log("(error) Invalid integer value passed into AddCommandParam - strValue=" + pValue + ", Param name=" + pParamName, true, true, false, false);
                        break;
                    }

                    // With pAddOnlyIfNonZero, a zero such as "0" or "000" is left out of the call
                    // entirely rather than sent.
                    if (pAddOnlyIfNonZero & lvalue == 0)
                    {
                        break; //don't add this guy at all.
                    }
                    // The trimmed original text is written, not lvalue, so "007" goes out as 007.
                    _commandString = _commandString + pParamName + "=" + pValue.Trim() + ",";
                    break;
                case IfxType.DateTime:
                    DateTime ldate;
                    if (!DateTime.TryParse(pValue, out ldate))
                    {
                        if (Debugger.IsAttached) { Debugger.Break(); }
                        Logger.Log("(error) parsing date value in AddCommandParam string version:" + pValue, true, true, false, false);
                        break;
                    }
                    // Parsed and reformatted so any accepted spelling reaches the database as
                    // yyyy-MM-dd HH:mm:ss inside a quoted literal cast to datetime year to
                    // fraction.
                    var lstrDate = ldate.ToString(InformixDateFormatString);//convert to string for db
                    _commandString = _commandString + pParamName + "='" + lstrDate + "'::datetime year to fraction,";
                    break;
                case IfxType.Boolean:
                    // True is written for "1" and anything bool.TryParse reads as true ("true",
                    // "TRUE", with surrounding spaces); every other value, "yes" or "2" included,
                    // is written as 0.
                    if (pValue.Equals("1")) { _commandString = _commandString + pParamName + "=1,"; break; }

                    bool lBoolVal;
                    if (Boolean.TryParse(pValue, out lBoolVal))
                    {
                        if (lBoolVal) { _commandString = _commandString + pParamName + "=1,"; }
                        else { _commandString = _commandString + pParamName + "=0,"; }
                    }
                    else
                    {
                        _commandString = _commandString + pParamName + "=0,";
                    }
                    break;
                case IfxType.NVarChar:
                case IfxType.LVarChar:
                    // QuerySafe is applied to the value before it is wrapped in single quotes and
                    // cast to lvarchar.
                    string lEscapedString = pValue.QuerySafe();
                    _commandString = _commandString + pParamName + "='" + lEscapedString + "'::lvarchar,";
                    break;
                default:
                    //very tricky here, if we don't send a parameter we may not be overriding the default value for the
                    //data base value for the calling application.

                    string lescapedStringDefault = pValue.QuerySafe();
                // Types not listed above, VarChar among them, are written as a quoted literal with
                // no cast.
                if (pValue.Length > 0)
                {
                    _commandString = _commandString + pParamName + "='" + lescapedStringDefault + "',";
                }
                break;
            }
        }
        /// <summary>
        /// Int overload: applies the non-zero filter, then forwards the value as long to the long
        /// overload with that filter off, where IfxType decides between numeric text and 1/0.
        /// </summary>
        public void AddCommandParam(string pParamName, IfxType pIfxType, int pValue, bool pAddOnlyIfNonZero = false)
        {
            if (String.IsNullOrEmpty(pParamName)) { Logger.Log("(error) empty pParamName passed to AddCommandParam integer type in ConnectionADONETDatabaseFunctions", true, true, false, false); return; }

            if (pAddOnlyIfNonZero & pValue==0)
            {
                return; //don't add this guy at all.
            }

            AddCommandParam(pParamName, pIfxType, (long)pValue);
        }
        /// <summary>
        /// Adds the value only when it is at least the threshold; e.g. threshold 1 skips 0 and
        /// negatives, while 5 is sent as name=5. It forwards to the long overload with no further
        /// filtering.
        /// </summary>
        public void AddCommandParam(string pParamName, IfxType pIfxType, long pValue, int pAddOnlyIfGreaterThanOrEqualTo)
        {
            if (String.IsNullOrEmpty(pParamName)) { Logger.Log("(error) empty pParamName passed to AddCommandParam integer type in ConnectionADONETDatabaseFunctions", true, true, false, false); return; }

            if (pValue < pAddOnlyIfGreaterThanOrEqualTo)
            {
                return; //don't add this guy at all.
            }

            AddCommandParam(pParamName, pIfxType, pValue);
        }

        /// <summary>
        /// Writes 1 or 0 for Boolean and the three integer types; any other IfxType is logged and
        /// nothing is appended.
        /// </summary>
        public void AddCommandParam(string pParamName, IfxType pIfxType, bool pValue)
        {
            if (String.IsNullOrEmpty(pParamName)) { Logger.Log("(error) empty pParamName passed to AddCommandParam bolean type in ConnectionADONETDatabaseFunctions", true, true, false, false); return; }

            switch (pIfxType)
            {
                case IfxType.Boolean:
                case IfxType.Integer:
                case IfxType.BigInt:
                case IfxType.SmallInt:
                    {
                        if (pValue) { _commandString = _commandString + pParamName + "=1,"; }
                        else { _commandString = _commandString + pParamName + "=0,"; }
                    }
                    break;
                default:
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    Logger.Log("(error) invalid DBType passed to AddcommandParam for boolean value on ConnectionADONetDatabaseFunctions.cs:"+ pIfxType, true, true, false, false); break;
            }
        }
        /// <summary>
        /// Long overload, also reached from the int and threshold overloads. Integer types are
        /// written as the decimal number with no range check; Boolean writes 0 for zero and 1 for
        /// any other value, so -5 becomes 1. Other types append nothing after logging.
        /// </summary>
        public void AddCommandParam(string pParamName, IfxType pIfxType, long pValue, bool pAddOnlyIfNonZero= false)
        {
            if (String.IsNullOrEmpty(pParamName)) { Logger.Log("(error) empty pParamName passed to AddCommandParam long type in ConnectionADONETDatabaseFunctions", true, true, false, false); return; }

            if (pAddOnlyIfNonZero & pValue == 0)
            {
                return; //don't add this guy at all.
            }

            switch (pIfxType)
            {
                case IfxType.Integer:
                case IfxType.SmallInt:
                case IfxType.BigInt:
                    {
                        _commandString = _commandString + pParamName + "=" + pValue + ",";
                    
                    }
                    break;
                case IfxType.Boolean:
                    {
                        if (pValue == 0) { _commandString = _commandString + pParamName + "=0,"; }
                        else { _commandString = _commandString + pParamName + "=1,"; }
                    }

                    break;
                default:
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    Logger.Log("(error) invalid DBType passed to AddcommandParam for integer value on ConnectionADONetDatabaseFunctions.cs:" + pIfxType, true, true, false, false); break;
            }
        }
        /// <summary>
        /// Only IfxType.DateTime is accepted; the value is formatted with InformixDateFormatString,
        /// which drops fractions of a second.
        /// </summary>
        public void AddCommandParam(string pParamName, IfxType pIfxType, DateTime pValue)
        {
            if (String.IsNullOrEmpty(pParamName)) { Logger.Log("(error) empty pParamName passed to AddCommandParam Date type in ConnectionADONETDatabaseFunctions", true, true, false, false); return; }

            if (pIfxType != IfxType.DateTime)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) invalid IfxType value passed to AddcommandParam for DateTime value on ConnectionADONetDatabaseFunctions.cs:" + pIfxType, true, true, false, false);
                return;
            }
            var lstrDate = pValue.ToString(InformixDateFormatString);//convert to string for db
            _commandString = _commandString + pParamName + "='" + lstrDate + "'::datetime year to fraction,";
        }

        /// <summary>
        /// Closes the text and runs it without reading a result. Remove(Length - 1) drops the last
        /// parameter's comma or, with no parameters, the space after "(": "execute procedure p (
        /// a=1," becomes "execute procedure p ( a=1)". It must follow StartNewCommand on the same
        /// thread, since the method called here releases the build lock.
        /// </summary>
        public DbFetchResult ExecuteProc()
        {
            _commandString = _commandString.Remove(_commandString.Length - 1);
            _commandString += ")";   
            return CallStoredProcNoRet(_commandString);
        }

        /// <summary>
        /// Same closing step, then returns the first row's value (column 0, or the named column)
        /// through pObjectIdReturn. Successful is false when the procedure returns no row, with
        /// ErrorDetails left empty.
        /// </summary>
        public DbFetchResult ExecuteProc(out string pObjectIdReturn, string pObjectIdColumnName = "", bool pIgnoreReturnValue = false)
        {
            _commandString = _commandString.Remove(_commandString.Length - 1);
            _commandString += ")";         
            return CallStoredProc(_commandString, out pObjectIdReturn, pObjectIdColumnName, pIgnoreReturnValue);
        }

        /// <summary>
        /// Runs the completed procedure text on the shared command under _lockCommandObject and
        /// reads one row. The outer finally attempts to release the _lockProcBuildObject taken by
        /// StartNewCommand on every exit: success, early return or exception. Exiting a Monitor the
        /// thread does not hold throws, which is caught and logged. Any exception escaping the
        /// inner handlers is swallowed by the empty outer catch, and lRet is returned as it stands.
        /// </summary>
        private DbFetchResult CallStoredProc(string pExecuteString, out string pObjectIdReturn, string pObjectIdColumnName="", bool pIgnoreReturnValue = false)
        {
            IfxDataReader lDr = null;
            DbFetchResult lRet;
            lRet= new DbFetchResult();
            pObjectIdReturn = "";
            // Only the text before the first "(" is logged, i.e. "execute procedure" and the name,
            // so argument values stay out of the debug log.
            Logger.Log("[debug] Entering CallStoredProc in ConnectionADONETDatabaseFunctions, pExecuteString=:" + (pExecuteString ?? "").Split('(')[0], true,false,true,true);

            lRet.Successful = true;
            lRet.ErrorDetails = "";
            try
            {
                if (_iFxConnection == null || _iFxConnection.State != ConnectionState.Open)
                {
                    if (Debugger.IsAttached) { Debugger.Break(); } //why would the connection not be open here?
                    if (!CycleDatabaseConnection())
                    {
                        lRet.ErrorDetails = "ODBC Connection to server is closed.";
                        lRet.Successful = false;
                        Logger.Log("(error) IfxConnection is not open in CallStoredProc", true, true, false, false);
                        return lRet;
                    }
                }

                if (string.IsNullOrEmpty(pExecuteString))
                {
                    lRet.ErrorDetails = "(error) invalid executeString value passed into CallSToredPRoc on ConnectionODBCDatabseFunctions: empty string";
                    lRet.Successful = false;
                    return lRet;
                }
                // Lock order is _lockProcBuildObject (from StartNewCommand) then
                // _lockCommandObject, the same order CallStoredProcNoRet uses.
                if (!Monitor.TryEnter(_lockCommandObject, LockWaitTimeMs))
                {
                    Logger.Log("(error) Could not get lock to db access in CallStoredProc", true, true, false, false);
                    lRet.ErrorDetails = "Could not get lock for db access";
                    lRet.Successful = false;
                    return lRet;
                }
                try
                {
                    // Parameters are cleared because procedure text carries every value inline and
                    // has no ? placeholders to bind.
                    _command.Parameters.Clear();
                    _command.Connection = _iFxConnection;

                    _command.CommandType = CommandType.Text;
                    _command.CommandText = pExecuteString;

                    try
                    {
                        // SingleRow tells the provider that only the first row is needed, which is
                        // all this method reads.
                        lDr = _command.ExecuteReader(CommandBehavior.SingleRow);
                    }
                    catch (Exception ex)
                    {
                        // This server message is returned as a warning about reusing a previous
                        // PIN, without logging or breaking into the debugger; the reader is still
                        // null at this point.
                        if (ex.Message.Contains("The credential matches a previous credential"))
                        {
                            lRet.Successful = false;
                            lRet.ErrorDetails = "(warning) the PIN for the subscriber password matches a previous PIN for this user - " +
                                "the authentication rules do not allow for this, PIN has not been reset.  Informix return=" + ex.Message;
                            lRet.SQLQuery = GetFullSQLQueryWithParams(pExecuteString, _command);
                            return lRet;
                        }
                        else
                        {
                            if (Debugger.IsAttached) { Debugger.Break(); }
                            lRet.Successful = false;
                            lRet.ErrorDetails = "CallStoredProc on ConnectionADONETDatabaseFunctions returned error on execute: \n" + ex.Message;
                            lRet.SQLQuery = GetFullSQLQueryWithParams(pExecuteString,_command);
                            Logger.Log("(error) " + lRet.ErrorDetails, true, true, false, false);
                            if (lDr != null) { lDr.Close(); }
                            return lRet;
                        }
                    }

                    if (lDr == null)
                    {
                        if (Debugger.IsAttached) { Debugger.Break(); }
                        lRet.Successful = false;
                        lRet.ErrorDetails = "No ObjectID returned in CallStoredProc on ConnectionADONETDatabaseFunctions";
                        lRet.SQLQuery = GetFullSQLQueryWithParams(pExecuteString, _command);
                        Logger.Log("(error) " + lRet.ErrorDetails, true, true, false, false);
                        return lRet;
                    }

                    if (!lRet.Successful) { lDr.Close();return lRet; }

                    try
                    {
                        // The row-read result becomes Successful, so a procedure that returns no
                        // rows reports failure with empty ErrorDetails.
                        lRet.Successful = lDr.Read();
                    }
                    catch (Exception ex)
                    {
                        // With pIgnoreReturnValue, an error while reading the returned row leaves
                        // the call marked successful with an empty pObjectIdReturn, so such
                        // callers see only execution errors.
                        if (!pIgnoreReturnValue)
                        {
                            lRet.Successful = false;
                            lRet.ErrorDetails = "Stored Procedure raised an error enumerating return values: " + ex.Message;
                            lRet.SQLQuery = GetFullSQLQueryWithParams(pExecuteString, _command);
                        }
                        lDr.Close();
                        return lRet;
                    }

                    // With no column name, column 0 is returned; a NULL value comes back as ""
                    // through DBNull.ToString.
                    if (pObjectIdColumnName.Length == 0)
                    {
                        try
                        {
                            pObjectIdReturn = lDr[0].ToString();
                        }
                        catch (Exception ex)
                        {
                            lRet.Successful = false;
                            lRet.ErrorDetails = "(error) in CallStoredProc fetching return value from stored procedure: " + ex.Message;
                            lRet.SQLQuery = GetFullSQLQueryWithParams(pExecuteString, _command);
                            Logger.Log(lRet.ErrorDetails, true, true, false, false);
                        }
                    }
                    else
                    {
                        // A column name that is not in the result throws here and is handled by
                        // the catch below as a fetch failure.
                        pObjectIdReturn = lDr[pObjectIdColumnName].ToString();
                    }
                    lDr.Close();
                }
                catch (Exception ex)
                {
                    lRet.Successful = false;
                    lRet.ErrorDetails = "(error) in CallStoredProc fetching return value from stored procedure: " + ex.Message;
                    lRet.SQLQuery = GetFullSQLQueryWithParams(pExecuteString, _command);
                    Logger.Log(lRet.ErrorDetails, true, true, false, false);
                    if (lDr != null) { lDr.Close(); }
                }
                finally
                {
                    // Releases only the command lock; the build lock is released by the outer
                    // finally.
                    Monitor.Exit(_lockCommandObject);
                }
            }
            catch
            {
            }
            finally
            {
                //release the lock start in 'StartNewCommand()'
                try //this is the biggee this was causing blocks when it failed
                {
                    Monitor.Exit(_lockProcBuildObject);
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    Logger.Log("(error) releasing _lockProcBuildObject in CallStoredProc:" + ex, true, true, false, false);
                }
            }
            return lRet;
        }

        /// <summary>
        /// Closes the procedure text and hands it to the caller instead of executing it, releasing
        /// the build lock here on the calling thread. When no text was ever started it returns ""
        /// without touching the lock.
        /// </summary>
        public string GetProcString()
        {
            if (String.IsNullOrEmpty(_commandString)) { if (Debugger.IsAttached) { Debugger.Break(); }return ""; }//start new command not called prior to this
            _commandString = _commandString.Remove(_commandString.Length - 1);
            _commandString += ")";
           
                try //this is the biggee this was causing blocks when it failed
                {
                    Monitor.Exit(_lockProcBuildObject);
                }
                catch(Exception ex) 
                {
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    Logger.Log("(error) releasing _lockProcBuildObject in GetProcString:" + ex, true, true, false, false);
                }
            
            return _commandString;
        }

        /// <summary>
        /// Procedure path with no result set: runs ExecuteNonQuery on the shared command and
        /// reports only success or the error text. Locking matches CallStoredProc, with the command
        /// lock around execution and the build lock released in the outer finally on every exit.
        /// </summary>
        private DbFetchResult CallStoredProcNoRet(string pExecuteString)
        {
            DbFetchResult lRet = new DbFetchResult {Successful = true, ErrorDetails = ""};

            try
            {
                if (_iFxConnection == null || _iFxConnection.State != ConnectionState.Open)
                {
                    if (Debugger.IsAttached) { Debugger.Break(); } //why would the connection not be open here?
                    if (!CycleDatabaseConnection())
                    {
                        lRet.ErrorDetails = "ODBC connection to server is closed.";
                        lRet.Successful = false;
                        Logger.Log("(error) IfxConnection is not open in CallSToredProc_NoRet", true, true, false, false);
                        return lRet;
                    }
                }

                if (string.IsNullOrEmpty(pExecuteString))
                {
                    lRet.ErrorDetails = "(error) invalid executeString value passed into CallSToredPRoc_NoRet";
                    lRet.Successful = false;
                    return lRet;
                }
                if (!Monitor.TryEnter(_lockCommandObject, LockWaitTimeMs))
                {
                    Logger.Log("(error) Could not get lock to db access in CallStoredProc", true, true, false, false);
                    lRet.ErrorDetails = "Could not get lock for db access";
                    lRet.Successful = false;
                    return lRet;
                }

                _command.Parameters.Clear();
                _command.Connection = _iFxConnection;

                _command.CommandType = CommandType.Text;
                _command.CommandText = pExecuteString;

                try
                {
                    _command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    lRet.ErrorDetails = "(error) StoredProc returned error on execute: " + ex.Message;
                    lRet.Successful = false;
                    lRet.SQLQuery = GetFullSQLQueryWithParams(pExecuteString, _command);
                }
                finally
                {
                    Monitor.Exit(_lockCommandObject);
                }
            }
            catch
            {
            }
            finally
            {
                //release the lock start in 'StartNewCommand()'
                try
                {
                    Monitor.Exit(_lockProcBuildObject);
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    Logger.Log("(error) releasing _lockProcBuildObject in CallSToredProcnoRet:" + ex, true, true, false, false);
                }
            }
            return lRet;
        }

        /// <summary>
        /// Returns the first column of the first row as text, or pNoDataReturnString when the query
        /// fails or returns no row. It creates its own command from the connection instead of using
        /// _command, so it takes no lock. Each value in pParams is bound positionally as NVarChar.
        /// Errors and empty results are logged (the no-data error unless suppressed), never thrown;
        /// a NULL in the first column returns "", not pNoDataReturnString.
        /// </summary>
        public string GetSingleValueFromQuery(string pQueryString, bool pSuppressErrorOnNoData = false, string pNoDataReturnString="",params object[] pParams)
        {
            IfxDataReader lDataReader=null;
            string lReturnValue="";

            Logger.Log(string.Format("[debug] GetSingleValueFromQuery server=[{0}] param pQueryString={1}",_serverName,pQueryString), true, false, true, true);

            if (_iFxConnection == null || _iFxConnection.State != ConnectionState.Open)
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //need to create connection and retry
                if (!CycleDatabaseConnection())
                {
                    Logger.Log("(error) IfxConnection is not open in GetSingleValueFromQuery", true, true,false,false); return "";
                }
            }

            using (var lcommand = _iFxConnection.CreateCommand())
            {
                lcommand.Parameters.Clear();
                lcommand.CommandType = CommandType.Text;
                lcommand.Connection = _iFxConnection;
                lcommand.CommandText = pQueryString;

                foreach (var lParamValue in pParams)
                {
                    IfxParameter lParameter = new IfxParameter("", IfxType.NVarChar);
                    lParameter.Value = lParamValue;
                    lcommand.Parameters.Add(lParameter);
                }

                try
                {
                    lDataReader = lcommand.ExecuteReader();
                }
                catch (InvalidOperationException e)
                {
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    Logger.Log("(error) InvalidOperationException in GetSingleValueFromQuery on ConnectionADONETDatabaseFunctions:" + e.Message, true, true, false, false);
                }
                catch (Exception e)
                {
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    Logger.Log("(error) in GetSingleValueFromQuery on ConnectionADONETDatabaseFunctions:" + e.Message, true, true, false, false);
                }

                // Any of the three conditions (no reader after an error, no rows, a failed Read)
                // yields the no-data string.
                if ((lDataReader == null) || (!lDataReader.HasRows) || (!lDataReader.Read()))
                {
                    if (!pSuppressErrorOnNoData)
                    {
                        if (Debugger.IsAttached) { Debugger.Break(); } //strange
                        Logger.Log("(error) Query returned no rows in GetSingleValueFromQuery on ConnectionADONETDatabaseFunctions:" + pQueryString, true, true, false, false);
                    }
                    lReturnValue = pNoDataReturnString;
                }
                else
                {
                    lReturnValue = lDataReader[0].ToString();
                }

                if (lDataReader != null) { lDataReader.Close(); }
            }
            return lReturnValue;
        }

        /// <summary>
        /// Returns every MailDatabase value in row order; an empty list means either a failed fetch
        /// or no rows, and both are logged.
        /// </summary>
        public List<string> GetMailstoresList()
        {
            DbFetchResult lFetchResult;
            List<string> lReturnValues = new List<string>();
            IfxDataReader lDataReader;
            lFetchResult = FillDataReader("SELECT MailDatabase FROM vw_MailboxStoreMap", out lDataReader);

            if (!lFetchResult.Successful)
            {
                Logger.Log("(error) fetching MailDatabse values from vw_MailboxStoreMap in GetMailstoresList on ConnectionADONETDatabaseFunctions:" + lFetchResult.ErrorDetails, true, true, false, false);
                if (lDataReader != null) { lDataReader.Close(); }
                return lReturnValues;
            }

            // The reader is before its first row because FillDataReader was called without
            // pFailIfNoData, so this Read fetches row one.
            if (!lDataReader.Read())
            {
                Logger.Log("(error) No mailstores found in GetMailstoresList on ConnectionADONETDatabaseFunctions", true, true, false, false);lDataReader.Close();
                return lReturnValues;
            }

            do
            {
                lReturnValues.Add(lDataReader[0].ToString());
            } while (lDataReader.Read());

            lDataReader.Close();
            return lReturnValues;
        }

        /// <summary>
        /// Finds the extension with IDIndex 0 whose parent is a contact, list, global user or
        /// handler with the given id, returning "" when none is found, on any error, or when the
        /// connection or lock is unavailable. It runs on the shared command under
        /// _lockCommandObject.
        /// </summary>
        public string GetPrimaryDtmfAccessId(string pParentObjectId)
        {
            IfxDataReader lDataReader=null;
            string lReturnValue = "";

            if ((_iFxConnection == null) || (_iFxConnection.State != ConnectionState.Open))
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //try to cycle first
                if (!CycleDatabaseConnection())
                {
                    Logger.Log("(error) IfxConnection is not open in GetPrimaryDTMFAccessID", true, true, false, false);
                    return "";
                }
            }

            if (!Monitor.TryEnter(_lockCommandObject, LockWaitTimeMs))
            {
                Logger.Log("(error) Could not get lock to db access in GetPrimaryDtmfAccessId", true,true,false,false,true);
                return "";
            }

            try
            {
                _command.Parameters.Clear();
                _command.Connection = _iFxConnection;

                _command.CommandType = CommandType.Text;
                // The query has four ? markers and positional parameters cannot be reused, so the
                // same id is bound four times in order.
                for (var i = 0; i < 4; i++) { _command.Parameters.Add(new IfxParameter("", IfxType.NVarChar) { Value = pParentObjectId }); }

                _command.CommandText = "SELECT DTMFAccessID from vw_DTMFAccessID WHERE (Parent_ContactObjectID=? OR Parent_DistributionListObjectID=? OR Parent_GlobalUserObjectID=? OR Parent_HandlerObjectID=?) AND IDIndex=0";

                try
                {
                    // Only InvalidOperationException is handled here; any other error is swallowed
                    // by the outer catch, and both leave the return value as "".
                    lDataReader = _command.ExecuteReader();
                }
                catch (InvalidOperationException ex)
                {
                    Logger.Log("(warning) error finding Primary DTMFAccessId using ParentObjectID=" + pParentObjectId + " in GetPRimaryDTMFAccessID on ConnectionADONETDatabaseFunctions:"+ex.Message,true,true,false,false);
                }
                
                if ((lDataReader != null) && (lDataReader.Read()))
                {
                    lReturnValue = lDataReader[0].ToString();
                }
                if (lDataReader != null) { lDataReader.Close(); }
            }
            catch { }
            finally
            {
                Monitor.Exit(_lockCommandObject);
            }
            return lReturnValue;
        }

        /// <summary>
        /// Returns the alias of a global user or contact with the given id, or "" when none is
        /// found, on error, or when the connection or lock is unavailable. A null id is bound as ""
        /// in both placeholders.
        /// </summary>
        public string GetAliasOfObject(string pObjectId)
        {
            string lReturnValue = "";
            IfxDataReader lDataReader=null;

            if ((_iFxConnection == null) || (_iFxConnection.State != ConnectionState.Open))
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //why wouldn't the connection be open
                if (!CycleDatabaseConnection())
                {
                    Logger.Log("(error) IfxConnection is not open in GetAliasOfObject", true, true, false, false);
                    return "";
                }
            }

            if (!Monitor.TryEnter(_lockCommandObject, LockWaitTimeMs))
            {
                Logger.Log("(error) Could not get lock to db access in GetAliasOfObject", true,true,false,false,true);
                return "";
            }
            try
            {
                _command.Parameters.Clear();
                _command.Connection = _iFxConnection;
                _command.CommandType = CommandType.Text;

                _command.Parameters.Add(new IfxParameter("", IfxType.NVarChar) { Value = pObjectId ?? "" });
                _command.Parameters.Add(new IfxParameter("", IfxType.NVarChar) { Value = pObjectId ?? "" });
                _command.CommandText = "SELECT Alias from vw_Alias WHERE Object_GlobalUserObjectID=? or " +
                                       "Object_ContactObjectId=?";
                try
                {
                    lDataReader = _command.ExecuteReader();
                }
                catch (InvalidOperationException e)
                {
                    Logger.Log("(error) in GetAliasOfObject in ConnectionADONETDatabaseFunctions:" + e.Message, true, true, false, false);
                }
                if ((lDataReader != null) && (lDataReader.Read()))
                {
                    lReturnValue = lDataReader[0].ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Log("(error) in GetAliasOfObject in ConnectionADONETDatabaseFunctions:" + ex.Message, true, true, false, false);
            }
            finally
            {
                Monitor.Exit(_lockCommandObject);
            }

            return lReturnValue;
        }

        /// <summary>
        /// Runs a scalar query on the shared command and returns it as int, 0 on any failure. A
        /// NULL scalar throws on ToString and is caught as a general error returning 0; a value
        /// that does not parse as int makes TryParse set 0 and logs a warning. So 0 is both a real
        /// count and the failure value.
        /// </summary>
        public int GetCount(string pCountQueryString,params object[] pParams)
        {
            Logger.Log(string.Format("[debug] GetCount server=[{0}] param pCountQueryString={1}", _serverName, pCountQueryString), true, false, true, true);

            if (_iFxConnection == null || _iFxConnection.State != ConnectionState.Open)
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //try to recreate connnection first
                if (!CycleDatabaseConnection())
                {
                    Logger.Log("(error) IfxConnection is not open in GetCount", true, true, false, false);
                    return 0; 
                }
            }

            if (!Monitor.TryEnter(_lockCommandObject, LockWaitTimeMs))
            {
                Logger.Log("(error) Could not get lock to db access in GetCount", true,true,false,false);
                return 0;
            }

            _command.Parameters.Clear();

            _command.CommandType = CommandType.Text;
            _command.Connection = _iFxConnection;
            
            _command.CommandText = pCountQueryString;

            foreach (var lParamValue in pParams)
            {
                IfxParameter lParameter = new IfxParameter("", IfxType.NVarChar);
                lParameter.Value = lParamValue;
                _command.Parameters.Add(lParameter);
            }

            int lRetValue;
            try
            {
                object lCountReturnObject = _command.ExecuteScalar();

                if (!int.TryParse(lCountReturnObject.ToString(), out lRetValue))
                {
                    Logger.Log("(warning) could not cast value to int in GetCount on ConnectionADODbDatabaseFunctions:" + lCountReturnObject.ToString(), true, true, false, false);
                }
            }
            catch (InvalidCastException e)
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //this coluld be legit situation where this return NULL
                Logger.Log("(error) casing value in GetCount on ConnectionOBECDatabaseFunctions:" + e.Message, true, true, false, false);
                lRetValue = 0;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) in GetCount on ConnectionOBECDatabaseFunctions:" + e.Message, true, true, false, false);
                lRetValue = 0;
            }
            finally
            {
                Monitor.Exit(_lockCommandObject);
            }
            return lRetValue;
        }
        /// <summary>
        /// Runs a statement on the shared command and returns ExecuteNonQuery's affected-row count;
        /// failures are logged and return 0, the same value as a statement that changed no rows.
        /// </summary>
        public int ExecuteNonQuery(string pQueryString, params object[] pParams)
        {
            Logger.Log(string.Format("[debug] ExecuteNonQuery server=[{0}] param pQueryString={1}", _serverName,pQueryString), true, false, true, true);

            if (_iFxConnection == null || _iFxConnection.State != ConnectionState.Open)
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //try to recreate connnection first
                if (!CycleDatabaseConnection())
                {
                    Logger.Log("(error) IfxConnection is not open in GetCount", true, true, false, false);
                    return 0;
                }
            }

            if (!Monitor.TryEnter(_lockCommandObject, LockWaitTimeMs))
            {
                Logger.Log("(error) Could not get lock to db access in GetCount", true, true, false, false);
                return 0;
            }

            _command.Parameters.Clear();

            _command.CommandType = CommandType.Text;
            _command.Connection = _iFxConnection;

            _command.CommandText = pQueryString;

            foreach (var lParamValue in pParams)
            {
                IfxParameter lParameter = new IfxParameter("", IfxType.NVarChar);
                lParameter.Value = lParamValue;
                _command.Parameters.Add(lParameter);
            }

            int lRetValue;
            try
            {
                lRetValue = _command.ExecuteNonQuery();
            }
            catch (InvalidCastException e)
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //this coluld be legit situation where this return NULL
                Logger.Log("(error) casing value in ExecuteNonQuery on ConnectionOBECDatabaseFunctions:" + e.Message, true, true, false, false);
                lRetValue = 0;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) in ExecuteNonQuery on ConnectionOBECDatabaseFunctions:" + e.Message, true, true, false, false);
                lRetValue = 0;
            }
            finally
            {
                Monitor.Exit(_lockCommandObject);
            }
            return lRetValue;

        }

        /// <summary>
        /// Looks up a non-template global user that has a partition, by alias, extension or both;
        /// the alias is compared case-insensitively. Returns true with the id only when exactly one
        /// row matches. No row gives false with "No matches found"; a second row gives false with
        /// pMatchCountReturn 2.
        /// </summary>
        public bool FindUserByAliasOrExtension(string pAlias, string pExtension, bool pRestrictSearchToLocalOnly,
            out int pMatchCountReturn, out string pObjectIdReturn, out string pMatchDescriptionReturn)
        {
            pMatchDescriptionReturn = "Error searching for matches";
            pObjectIdReturn = "";
            pMatchCountReturn = 0;
            pExtension = pExtension ?? "";

            var lParams = new List<object>();
            string sqlquery;
            // When both alias and extension are empty, the last branch runs and compares
            // DTMFAccessID with "".
            if (!String.IsNullOrEmpty(pAlias) && !String.IsNullOrEmpty(pExtension))
            {
                sqlquery = "SELECT ObjectID FROM vw_GlobalUser WHERE PartitionObjectID IS NOT NULL AND " + 
                            "IsTemplate= 0 AND fn_tolower(Alias)::varchar(64) = ? AND DTMFAccessID=?";
                // Lowercased here and compared with fn_tolower(Alias) cast to varchar(64), so
                // "ABC" matches a stored "abc".
                lParams.Add(pAlias.ToLower());
                lParams.Add(pExtension);
            }
            else if (!String.IsNullOrEmpty(pAlias))
            {
                sqlquery = "SELECT ObjectID FROM vw_GlobalUser WHERE PartitionObjectID IS NOT NULL AND " + 
                           "IsTemplate= 0 AND fn_tolower(Alias)::varchar(64) = ?";
                lParams.Add(pAlias.ToLower());
            }
            else
            {
                sqlquery = "SELECT ObjectID FROM vw_GlobalUser WHERE PartitionObjectID IS NOT NULL AND " + 
                         "IsTemplate= 0 AND DTMFAccessID=?";
                lParams.Add(pExtension);
            }

            // Appended after the branch so it applies to any of the three queries, with its value
            // added last to keep the ? order.
            if (pRestrictSearchToLocalOnly)
            {
                sqlquery += " AND LocationObjectID=?";
                lParams.Add(PrimaryLocationObjectId ?? "");
            }

            var lFetchResult = FillDataReader(sqlquery, out IfxDataReader lReader, false, lParams.ToArray());
            if (!lFetchResult.Successful)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) in fetching users FindUserByAliasOrExtension in ConnectionADONETDatabaseFunctions with query=" + sqlquery + "\nError=" + lFetchResult.ErrorDetails, true, true, false, false);
                if (lReader != null) { lReader.Close(); }
                return false;
            }

            if (lReader == null  || !lReader.Read())
            {
                if (lReader != null)
                {
                    lReader.Close();
                }
                pMatchDescriptionReturn = "No matches found";
                return false;
            }
            pObjectIdReturn = lReader[0].ToString();

            // Only one extra row is read, so 2 stands for any count above one.
            if (lReader.Read())
            {
                pMatchCountReturn = 2;
                pMatchDescriptionReturn = "Multiple users match alias and extension";
                lReader.Close();
                return false;
            }

            pMatchCountReturn = 1;
            lReader.Close();
            return true;
        }
        /// <summary>
        /// Handler version of the user search over vw_CallHandler, limited to non-template rows
        /// with IsPrimary = 0 and with no location filter. Zero, one and several matches return as
        /// in FindUserByAliasOrExtension, and on a single match the description is set to "".
        /// </summary>
        public bool FindHandlerByNameOrExtension(string pDisplayName, string pExtension,
             out int pMatchCountReturn, out string pObjectIdReturn, out string pMatchDescriptionReturn)
        {
            pMatchDescriptionReturn = "Error searching for matches";
            pObjectIdReturn = "";
            pMatchCountReturn = 0;
            pExtension = pExtension ?? "";

            var lParams = new List<object>();
            string sqlquery;
            if (!String.IsNullOrEmpty(pDisplayName) && !String.IsNullOrEmpty(pExtension))
            {
                sqlquery = "SELECT ObjectID FROM vw_CallHandler WHERE PartitionObjectID IS NOT NULL AND " +
                           "IsTemplate= 0 and IsPrimary = 0 AND fn_tolower(DisplayName)::varchar(64) = ? AND DTMFAccessID=?";
                lParams.Add(pDisplayName.ToLower());
                lParams.Add(pExtension);
            }
            else if (!String.IsNullOrEmpty(pDisplayName))
            {
                sqlquery = "SELECT ObjectID FROM vw_CallHandler WHERE PartitionObjectID IS NOT NULL AND " +
                           "IsTemplate= 0 and IsPrimary = 0 AND fn_tolower(DisplayName)::varchar(64) = ?";
                lParams.Add(pDisplayName.ToLower());
            }
            else
            {
                sqlquery = "SELECT ObjectID FROM vw_CallHandler WHERE PartitionObjectID IS NOT NULL AND " +
                           "IsTemplate= 0 and IsPrimary = 0 AND  DTMFAccessID=?";
                lParams.Add(pExtension);
            }

            var lFetchResult = FillDataReader(sqlquery, out IfxDataReader lReader, false, lParams.ToArray());
            if (!lFetchResult.Successful)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) in fetching handlers in FindHandlerByNameOrExtension in ConnectionADONETDatabaseFunctions with query=" + sqlquery + "\nError=" + lFetchResult.ErrorDetails, true, true, false, false);
                if (lReader != null) { lReader.Close(); }
                return false;
            }
            if (lReader == null || !lReader.Read())
            {
                if (lReader != null)
                {
                    lReader.Close();
                }
                pMatchDescriptionReturn = "No matches found";
                return false;
            }
            pObjectIdReturn = lReader[0].ToString();
            pMatchDescriptionReturn = ""; //filled in below
            pMatchCountReturn += 1;

            if (lReader.Read())
            {
                lReader.Close();
                pMatchDescriptionReturn = "Multiple handlers match name and extension";
                pMatchCountReturn = 2;
                return false;
            }

            lReader.Close();
            return true;
        }

        /// <summary>
        /// Same pattern over vw_InterviewHandler, with neither a template nor an IsPrimary filter
        /// and no location filter.
        /// </summary>
        public bool FindInterviewHandlerByNameOrExtension(string pDisplayName, string pExtension,
            out int pMatchCountReturn, out string pObjectIdReturn, out string pMatchDescriptionReturn)
        {
            pMatchDescriptionReturn = "Error searching for matches";
            pObjectIdReturn = "";
            pMatchCountReturn = 0;
            pExtension = pExtension ?? "";

            var lParams = new List<object>();
            string sqlquery;
            if (!String.IsNullOrEmpty(pDisplayName) && !String.IsNullOrEmpty(pExtension))
            {
                sqlquery = "SELECT ObjectID FROM vw_InterviewHandler WHERE PartitionObjectID IS NOT NULL"
                           + " AND fn_tolower(DisplayName)::varchar(64) = ? AND DTMFAccessID=?";
                lParams.Add(pDisplayName.ToLower());
                lParams.Add(pExtension);
            }
            else if (!String.IsNullOrEmpty(pDisplayName))
            {
                sqlquery = "SELECT ObjectID FROM vw_InterviewHandler WHERE PartitionObjectID IS NOT NULL" +
                           " AND fn_tolower(DisplayName)::varchar(64) = ?";
                lParams.Add(pDisplayName.ToLower());
            }
            else
            {
                sqlquery = "SELECT ObjectID FROM vw_InterviewHandler WHERE PartitionObjectID IS NOT NULL" +
                    " AND  DTMFAccessID=?";
                lParams.Add(pExtension);
            }

            var lFetchResult = FillDataReader(sqlquery, out IfxDataReader lReader, false, lParams.ToArray());
            if (!lFetchResult.Successful)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) in fetching handlers in FindInterviewHandlerByNameOrExtension in ConnectionADONETDatabaseFunctions with query=" +
                    sqlquery + "\nError=" + lFetchResult.ErrorDetails, true, true, false, false);
                if (lReader != null) { lReader.Close(); }
                return false;
            }
            if (lReader == null || !lReader.Read())
            {
                if (lReader != null)
                {
                    lReader.Close();
                }
                pMatchDescriptionReturn = "No matches found";
                return false;
            }
            pObjectIdReturn = lReader[0].ToString();
            pMatchDescriptionReturn = ""; //filled in below
            pMatchCountReturn += 1;

            if (lReader.Read())
            {
                lReader.Close();
                pMatchDescriptionReturn = "Multiple interview handlers match name and extension";
                pMatchCountReturn = 2;
                return false;
            }

            lReader.Close();
            return true;
        }

        /// <summary>
        /// Same pattern over vw_DirectoryHandler, again filtered only on a non-null partition.
        /// </summary>
        public bool FindNameLookupHandlerByNameOrExtension(string pDisplayName, string pExtension,
            out int pMatchCountReturn, out string pObjectIdReturn, out string pMatchDescriptionReturn)
        {
            pMatchDescriptionReturn = "Error searching for matches";
            pObjectIdReturn = "";
            pMatchCountReturn = 0;
            pExtension = pExtension ?? "";

            var lParams = new List<object>();
            string sqlquery;
            if (!String.IsNullOrEmpty(pDisplayName) && !String.IsNullOrEmpty(pExtension))
            {
                sqlquery = "SELECT ObjectID FROM vw_DirectoryHandler WHERE PartitionObjectID IS NOT NULL" +
                    " AND fn_tolower(DisplayName)::varchar(64) = ? AND DTMFAccessID=?";
                lParams.Add(pDisplayName.ToLower());
                lParams.Add(pExtension);
            }
            else if (!String.IsNullOrEmpty(pDisplayName))
            {
                sqlquery = "SELECT ObjectID FROM vw_DirectoryHandler WHERE PartitionObjectID IS NOT NULL" +
                    " AND fn_tolower(DisplayName)::varchar(64) = ?";
                lParams.Add(pDisplayName.ToLower());
            }
            else
            {
                sqlquery = "SELECT ObjectID FROM vw_DirectoryHandler WHERE PartitionObjectID IS NOT NULL" +
                    " AND  DTMFAccessID=?";
                lParams.Add(pExtension);
            }

            DbFetchResult lFetchResult = FillDataReader(sqlquery, out IfxDataReader lReader, false, lParams.ToArray());
            if (!lFetchResult.Successful)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) in fetching handlers in FindNameLookupHandlerByNameOrExtension in ConnectionADONETDatabaseFunctions with query=" +
                sqlquery + "\nError=" + lFetchResult.ErrorDetails, true, true, false, false);
                if (lReader != null) { lReader.Close(); }
                return false;
            }
            if (lReader == null || !lReader.Read())
            {
                if (lReader != null)
                {
                    lReader.Close();
                }
                pMatchDescriptionReturn = "No matches found";
                return false;
            }
            pObjectIdReturn = lReader[0].ToString();
            pMatchDescriptionReturn = ""; //filled in below
            pMatchCountReturn += 1;

            if (lReader.Read())
            {
                lReader.Close();
                pMatchDescriptionReturn = "Multiple name lookup handlers match name and extension";
                pMatchCountReturn = 2;
                return false;
            }

            lReader.Close();
            return true;
        }

        /// <summary>
        /// Distribution list search over any mix of alias, display name and extension, tried from
        /// all three down to extension alone; the first branch whose inputs are all non-empty is
        /// used. Example: alias and extension given with an empty name picks the
        /// alias-and-extension query. The location filter is optional, and on one match the
        /// description names the list's alias.
        /// </summary>
        public bool FindDistributionListByAliasNameOrExtension(string pAlias, string pName, string pExtension,
            out int pMatchCountReturn, out string pObjectIdReturn, out string pMatchDescriptionReturn,
            bool pSearchLocalPartitionOnly=false)
        {
            pMatchDescriptionReturn = "Error searching for matches";
            pObjectIdReturn = "";
            pMatchCountReturn = 0;
            pExtension = pExtension ?? "";

            var lParams = new List<object>();
            string sqlquery;
            if (!String.IsNullOrEmpty(pAlias) && !String.IsNullOrEmpty(pExtension) && !String.IsNullOrEmpty(pName))
            {
                sqlquery = "SELECT ObjectID,Alias FROM vw_DistributionList WHERE PartitionObjectID IS NOT NULL" +
                    " AND fn_tolower(Alias)::varchar(64) = ? AND fn_tolower(DisplayName)::varchar(64) = ?" +
                    " AND DTMFAccessID=?";
                lParams.Add(pAlias.ToLower());
                lParams.Add(pName.ToLower());
                lParams.Add(pExtension);
            }
            else if (!String.IsNullOrEmpty(pAlias) && !String.IsNullOrEmpty(pName))
            {
                sqlquery = "SELECT ObjectID,Alias FROM vw_DistributionList WHERE PartitionObjectID IS NOT NULL" +
                           " AND fn_tolower(Alias)::varchar(64) = ? AND fn_tolower(DisplayName)::varchar(64) = ?";
                lParams.Add(pAlias.ToLower());
                lParams.Add(pName.ToLower());
            }
            else if (!String.IsNullOrEmpty(pAlias) && !String.IsNullOrEmpty(pExtension))
            {
                sqlquery = "SELECT ObjectID,Alias FROM vw_DistributionList WHERE PartitionObjectID IS NOT NULL" +
                           " AND fn_tolower(Alias)::varchar(64) = ? AND DTMFAccessID=?";
                lParams.Add(pAlias.ToLower());
                lParams.Add(pExtension);
            }
            else if (!String.IsNullOrEmpty(pExtension) && !String.IsNullOrEmpty(pName))
            {
                sqlquery = "SELECT ObjectID,Alias FROM vw_DistributionList WHERE PartitionObjectID IS NOT NULL" +
                    " AND fn_tolower(DisplayName)::varchar(64) = ? AND DTMFAccessID=?";
                lParams.Add(pName.ToLower());
                lParams.Add(pExtension);
            }
            else if (!String.IsNullOrEmpty(pAlias))
            {
                sqlquery = "SELECT ObjectID,Alias FROM vw_DistributionList WHERE PartitionObjectID IS NOT NULL" +
                           " AND fn_tolower(Alias)::varchar(64) = ?";
                lParams.Add(pAlias.ToLower());
            }
            else if (!String.IsNullOrEmpty(pName))
            {
                sqlquery = "SELECT ObjectID,Alias FROM vw_DistributionList WHERE PartitionObjectID IS NOT NULL" +
                           " AND fn_tolower(DisplayName)::varchar(64) = ?";
                lParams.Add(pName.ToLower());
            }
            else
            {
                sqlquery = "SELECT ObjectID,Alias FROM vw_DistributionList WHERE PartitionObjectID IS NOT NULL" + 
                    " AND  DTMFAccessID=?";
                lParams.Add(pExtension);
            }
            if (pSearchLocalPartitionOnly)
            {
                sqlquery += " AND LocationObjectId=?";
                lParams.Add(PrimaryLocationObjectId ?? "");
            }

            var lFetchResult = FillDataReader(sqlquery, out IfxDataReader lReader, false, lParams.ToArray());
            if (!lFetchResult.Successful)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) in fetching data in FindDistributionListByAliasOrExtension in ConnectionADONETDatabaseFunctions with query=" +
                    sqlquery + "\nError=" + lFetchResult.ErrorDetails, true, true, false, false);
                if (lReader != null) { lReader.Close(); }
                return false;
            }

            if (lReader == null || !lReader.Read())
            {
                if (lReader != null)
                {
                    lReader.Close();
                }
                pMatchDescriptionReturn = "No matches found";
                return false;
            }
            // Both columns were selected so the single-match description can show the alias even
            // when the search used only name or extension.
            pObjectIdReturn = lReader["ObjectID"].ToString();
            pMatchDescriptionReturn = "Distribution List with alias=" + lReader["Alias"];
            pMatchCountReturn += 1;

            if (lReader.Read())
            {
                lReader.Close();
                pMatchDescriptionReturn = "Multiple lists match name and extension";
                pMatchCountReturn = 2;
                return false;
            }

            lReader.Close();
            return true;
        }

        /// <summary>
        /// Subscriber search that also returns identity fields from the first matching row. Every
        /// out value starts as "" so failures return blanks. With two or more rows the fields still
        /// hold the first row's values, but the method returns false with count 2; no match returns
        /// false with count 0.
        /// </summary>
        public bool FetchUserInfoByAliasOrExtension(string pAlias, string pExtension, bool pRestrictSearchToLocalOnly,
            out int pMatchCountReturn, out string pObjectId, out string pPrimaryCallHandler, out string pAliasReturn,
            out string pExtensionReturn, out string pFirstName, out string pLastName, out string pDisplayName,
            out string pLocationObjectId)
        {
            pObjectId = "";
            pPrimaryCallHandler = "";
            pAliasReturn = "";
            pExtensionReturn = "";
            pFirstName = "";
            pLastName = "";
            pDisplayName = "";
            pLocationObjectId = "";
            pMatchCountReturn = 0;
            pExtension = pExtension ?? "";

            string lselect = "SELECT ObjectID, CallHandlerObjectId, Alias, FirstName, LastName, DisplayName, DTMFAccessID, LocationObjectId FROM vw_Subscriber";
            // The shared select and where text are combined with String.Format, so the three
            // branches differ only in their filter tail.
            string lWhere = "WHERE PartitionObjectID IS NOT NULL AND IsTemplate= 0";
            var lParams = new List<object>();
            string sqlquery;
            if (!String.IsNullOrEmpty(pAlias) && !String.IsNullOrEmpty(pExtension))
            {
                sqlquery = String.Format("{0} {1} AND IsTemplate=0 AND fn_tolower(Alias)::varchar(64)=? AND DTMFAccessID=?", lselect, lWhere);
                lParams.Add(pAlias.ToLower());
                lParams.Add(pExtension);
            }
            else if (!String.IsNullOrEmpty(pAlias))
            {
                sqlquery = string.Format("{0} {1} AND IsTemplate=0 AND fn_tolower(Alias)::varchar(64) =?", 
                    lselect,lWhere);
                lParams.Add(pAlias.ToLower());
            }
            else
            {
                sqlquery = String.Format("{0} {1} AND IsTemplate=0 AND DTMFAccessID=?", 
                    lselect, lWhere);
                lParams.Add(pExtension);
            }

            if (pRestrictSearchToLocalOnly) { sqlquery += " AND LocationObjectID=?"; lParams.Add(PrimaryLocationObjectId ?? ""); }

            var lFetchResult = FillDataReader(sqlquery, out IfxDataReader lReader, false, lParams.ToArray());
            if (!lFetchResult.Successful)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                Logger.Log("(error) in fetching users FetchUserInfoByAliasOrExtension in ConnectionADONETDatabaseFunctions with query=" + sqlquery + "\nError=" + lFetchResult.ErrorDetails, true, true, false, false);
                if (lReader != null) { lReader.Close(); }
                return false;
            }

            if (lReader == null || !lReader.Read())
            {
                if (lReader != null) { lReader.Close(); }
                return false;
            }

            pObjectId = lReader["ObjectId"].ToString();
            pPrimaryCallHandler = lReader["CallHandlerObjectId"].ToString();
            pLocationObjectId = lReader["LocationObjectId"].ToString();
            pAliasReturn = lReader["Alias"].ToString();
            pExtensionReturn = lReader["DTMFAccessId"].ToString();
            pFirstName = lReader["FirstName"].ToString();
            pLastName = lReader["LastName"].ToString();
            pDisplayName = lReader["DisplayName"].ToString();


            if (lReader.Read())
            {
                pMatchCountReturn = 2;
                lReader.Close();
                return false;
            }

            pMatchCountReturn = 1;
            lReader.Close();
            return true;
        }
        /// <summary>
        /// Runs a query on the shared command and hands back an open reader that the caller must
        /// read and close. The command lock (10000 ms wait) covers only execution and is released
        /// before the caller reads. Values already wrapped as IfxParameter are added as they are;
        /// others become NVarChar parameters. With pFailIfNoData, the check consumes a Read, so on
        /// success the reader already sits on row one and the caller reads that row before calling
        /// Read again.
        /// </summary>
        public DbFetchResult FillDataReader(string pQueryString, out IfxDataReader pDataReader,
            bool pFailIfNoData = false, params object[] pParams)
        {
            DbFetchResult lReturnValue = new DbFetchResult {Successful = true, ErrorDetails = "", SQLQuery = ""};

            Logger.Log(string.Format("[debug] FillDataReader server=[{0}] param pQueryString={1}", _serverName, pQueryString), true, false, true, true);

            pDataReader = null;
            if (_iFxConnection == null || _iFxConnection.State != ConnectionState.Open)
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //try to recreate connnection first
                if (!CycleDatabaseConnection())
                {
                    lReturnValue.Successful = false;
                    lReturnValue.ErrorDetails = "ODBC Connection to server is closed.";
                    Logger.Log("(error) IfxConnection is not open in FillDataReader", true, true, false, false);
                    return lReturnValue;
                }
            }

            if (!Monitor.TryEnter(_lockCommandObject, 10000))
            {
                Logger.Log("(error) Could not get lock for DB access in FillDataReader", true, true, false, false);
                lReturnValue.ErrorDetails = "Timed out waiting for DB lock to free";
                lReturnValue.Successful = false;
                return lReturnValue;
            }
            try
            {
                _command.Parameters.Clear();
                _command.CommandType = CommandType.Text;
                _command.Connection = _iFxConnection;

                _command.CommandText = pQueryString;

                foreach (var lParamValue in pParams)
                {
                    if (lParamValue is IfxParameter)//if parameter has already been converted, don't try to convert or your won't get to the below ADD
                    {
                        _command.Parameters.Add(lParamValue);
                    }
                    else
                    {
                        IfxParameter lParameter = new IfxParameter("", IfxType.NVarChar);
                        lParameter.Value = lParamValue;
                        _command.Parameters.Add(lParameter);
                    }
                }

                try
                {
                    pDataReader = _command.ExecuteReader();
                }
                catch (Exception e)
                {
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    lReturnValue.Successful = false;
                    lReturnValue.ErrorDetails = e.ToString();
                    lReturnValue.SQLQuery = GetFullSQLQueryWithParams(pQueryString, _command);
                    Logger.Log("(error) in FillDataReader on ConnectionOBECDatabaseFunctions:" + e.Message, true, true, false, false);
                    return lReturnValue;
                }

                if (pDataReader == null)
                {
                    lReturnValue.Successful = false;
                    lReturnValue.ErrorDetails = "Query returned NULL result set";
                    lReturnValue.SQLQuery = GetFullSQLQueryWithParams(pQueryString, _command);
                    Logger.Log("(warning) empty data reader created in FillDataReader on ConnectionOBECDatabaseFunctions for query=" + pQueryString, true, true, false, false);
                    return lReturnValue;
                }

                // On this failure the reader is still returned open in pDataReader, so callers
                // close it on the failure path too.
                if (pFailIfNoData && (!pDataReader.Read()))
                {
                    lReturnValue.Successful = false;
                    lReturnValue.ErrorDetails = "No data returned on a query that required results";
                    lReturnValue.SQLQuery = GetFullSQLQueryWithParams(pQueryString, _command);
                }
            }
            catch (Exception e)
            {
                lReturnValue.Successful = false;
                lReturnValue.ErrorDetails = e.ToString();
                Logger.Log("(error) in FillDataReader on ConnectionOBECDatabaseFunctions:" + e.Message, true, true, false, false);
            }
            finally
            {
                Monitor.Exit(_lockCommandObject);
            }
            return lReturnValue;
        }
        /// <summary>
        /// Fills a new DataSet through a data adapter on a command created for this call, without
        /// taking _lockCommandObject. Every parameter is bound as NVarChar. On an exception the
        /// result carries the message and the query with its parameters, and pDataSet is the empty
        /// set created at the start, never null.
        /// </summary>
        public DbFetchResult FillDataSetBlocking(string pQueryString, out DataSet pDataSet, bool pFailIfNoData = false, params object[] pParams)
        {
            DbFetchResult lReturnValue = new DbFetchResult {Successful = true, ErrorDetails = "", SQLQuery = ""};
            pDataSet = new DataSet();

            Logger.Log(string.Format("[debug] FillDataSetBlocking server=[{0}] param pQueryString={1}", _serverName, pQueryString), true, false, true, true);

            if (_iFxConnection == null || _iFxConnection.State != ConnectionState.Open)
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //try to recreate connnection first
                if (!CycleDatabaseConnection())
                {
                    lReturnValue.ErrorDetails = "ODBC Connection to server is closed.";
                    lReturnValue.Successful = false;
                    Logger.Log("(error) IfxConnection is not open in FillDataSetBlocking", true, true, false, false);
                    return lReturnValue;
                }
            }

            pDataSet.Clear();

            using (var lcommand = new IfxCommand(pQueryString, _iFxConnection))
            {
                foreach (object lParamValue in pParams)
                {
                    IfxParameter lParameter = new IfxParameter("", IfxType.NVarChar);
                    lParameter.Value = lParamValue;
                    lcommand.Parameters.Add(lParameter);
                }
                using (var adapter = new IfxDataAdapter(lcommand))
                {
                    try
                    {
                        adapter.Fill(pDataSet);//blocking
                    }
                    catch (Exception e)
                    {
                        lReturnValue.ErrorDetails = e.Message;
                        lReturnValue.Successful = false;
                        lReturnValue.SQLQuery = GetFullSQLQueryWithParams(pQueryString, lcommand);
                        Logger.Log("(error) in FillDataSetBlocking on ConnectionOBECDatabaseFunctions:" + e.Message, true,
                            true, false, false);
                        return lReturnValue;
                    }
                }
            }

            //We should just fail if there are no rows returned if the calling code needs to know if there is at least one row or not.
            //Before we they call this function they should check the row count, the return result is NOT an indicator that you have results.
            if (!pFailIfNoData) return lReturnValue;

            // With pFailIfNoData, success needs a first table holding at least one row; a fill
            // that returns zero rows fails with the no-data message.
            if (pDataSet.Tables.Count != 0 && pDataSet.Tables[0].Rows.Count != 0) return lReturnValue;
            lReturnValue.ErrorDetails = "No data returned on a query that required data to be returned";
            lReturnValue.Successful = false;

            return lReturnValue;
        }

        /// <summary>
        /// DataTable version of the blocking fill. String values are bound as NVarChar; any other
        /// value goes through Parameters.Add with its ToString text. Unlike FillDataSetBlocking it
        /// holds _lockCommandObject (10000 ms wait) around the fill. pDataTable is never null, and
        /// pFailIfNoData turns an empty table into a failure.
        /// </summary>
        public DbFetchResult FillDataTableBlocking(string pQueryString, out DataTable pDataTable, bool pFailIfNoData = false, params object[] pParams)
        {
            DbFetchResult lReturnValue = new DbFetchResult { Successful = true };
            pDataTable = new DataTable();
            Logger.Log(string.Format("[debug] FillDataTableBlocking server=[{0}] param pQueryString={1}", _serverName, pQueryString), true, false, true, true);

            if (_iFxConnection == null || _iFxConnection.State != ConnectionState.Open)
            {
                if (Debugger.IsAttached) { Debugger.Break(); } //try to recreate connnection first
                if (!CycleDatabaseConnection())
                {
                    lReturnValue.ErrorDetails = "database Connection to server is closed.";
                    lReturnValue.Successful = false;
                    Logger.Log("(error) IfxConnection is not open in FillDataTableBlocking", true, true, false, false);
                    return lReturnValue;
                }
            }

            using (var lcommand = new IfxCommand(pQueryString, _iFxConnection))
            {
                foreach (var lParam in pParams)
                {
                    var lParamNew = new IfxParameter();
                    // Exact type test, so only System.String takes the NVarChar branch; an int 5
                    // is added through its text "5".
                    if (lParam.GetType() == typeof(string))
                    {
                        lParamNew.IfxType = IfxType.NVarChar;
                        lParamNew.Value = lParam;
                        lcommand.Parameters.Add(lParamNew);

                    }
                    else
                    {
                        lcommand.Parameters.Add("", lParam.ToString());
                    }
                    
                }

                // Taken once the parameters are built, so that a failure building them holds no lock.
                if (!Monitor.TryEnter(_lockCommandObject, 10000))
                {
                    Logger.Log("(error) Could not get lock for database access in FillDataTableBlocking", true, true, false, false);
                    lReturnValue.ErrorDetails = "Timed out waiting for DB lock to free";
                    lReturnValue.Successful = false;
                    return lReturnValue;
                }
                using (var adapter = new IfxDataAdapter(lcommand))
                {
                    try
                    {
                        try
                        {
                            adapter.Fill(pDataTable);//blocking
                        }
                        catch (Exception e)
                        {
                            lReturnValue.ErrorDetails = e.Message;
                            lReturnValue.Successful = false;
                            lReturnValue.SQLQuery = GetFullSQLQueryWithParams(pQueryString, lcommand);
                            Logger.Log("(error) in FillDataSetBlocking on ConnectionOBECDatabaseFunctions:" + e.Message, true, true, false, false);
                            // This return sits inside the try, so the finally below still releases
                            // the lock on failure.
                            return lReturnValue;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(_lockCommandObject);
                    }
                }
            }
            if (pFailIfNoData && pDataTable.Rows.Count == 0)
            {
                lReturnValue.ErrorDetails = "No data returned on a query that required data to be returned";
                lReturnValue.Successful = false;
            }

            return lReturnValue;
        }

        /// <summary>
        /// Runs FillDataTableBlocking on a task while the modal splash blocks this thread. The task
        /// stores its results in the shared background fields and then closes the splash,
        /// ShowDialog returns, and those fields are returned. If the user cancels while the task is
        /// Running, the token is cancelled and an empty table with a "Fetch cancelled by user"
        /// failure comes back at once; the task finishes its query but discards the result on
        /// seeing the cancellation. A cancel after the task stopped running returns the fields as
        /// they stand.
        /// </summary>
        public DbFetchResult FillTableBackground(string pQueryString, out DataTable pDataTable)
        {
            CancellationTokenSource lCancellationToken = new CancellationTokenSource();
            var lToken = lCancellationToken.Token;

            try
            {
                // Cleared first so the field can only hold a table from this fill.
                _backgroundDataTable = null;
                _backgroundTask = Task.Factory.StartNew(() =>
                    {
                        DataTable lDataTable;
                        var lReturnValue = FillDataTableBlocking(pQueryString, out lDataTable);
                        // A fetch cancelled on the progress screen leaves the fields and the screen to the next one.
                        if (lToken.IsCancellationRequested) { return; }
                        _backgroundDataTable = lDataTable;
                        _backgroundReturnValue = lReturnValue;

                        // The result fields are set before this close, since the close is what
                        // lets ShowDialog return and the caller read them.
                        CloseSplash();
                    }, lCancellationToken.Token
                    );


                if (_splashScreen.ShowDialog(InvokingForm) == DialogResult.Cancel)
                {
                    if (_backgroundTask.Status == TaskStatus.Running)
                    {
                        try
                        {
                            lCancellationToken.Cancel();
                        }
                        catch { }
                        pDataTable = new DataTable();
                        return new DbFetchResult { Successful = false, ErrorDetails = "Fetch cancelled by user" };
                    }
                }
            }
            finally
            {
                lCancellationToken.Dispose();
            }
            pDataTable = _backgroundDataTable;
            return _backgroundReturnValue;
        }

        /// <summary>
        /// Background form of FillDataSetSortedColumnNamesBlocking with no row limit, returning
        /// only the success flag. A cancel while the task runs returns false with pDataSet as the
        /// new empty set; otherwise pDataSet is the shared background set written by the task.
        /// </summary>
        public bool FillDataSetSortedColumnNamesBackground(string pTableName, string pTableId,
            out DataSet pDataSet)
        {
            CancellationTokenSource lCancellationToken = new CancellationTokenSource();
            var lToken = lCancellationToken.Token;

            pDataSet = new DataSet();
            // Clears the existing shared set in place; a caller still holding the set returned by
            // an earlier call sees it emptied here, since it is the same object.
            if (_backgroundDataSet != null) { _backgroundDataSet.Clear(); }

            try
            {
                _backgroundTask = Task.Factory.StartNew(() =>
                    {
                        DataSet lDataSet;
                        var lReturnValue = FillDataSetSortedColumnNamesBlocking(pTableName, pTableId,
                            out lDataSet, false);
                        if (lToken.IsCancellationRequested) { return; }
                        _backgroundDataSet = lDataSet;
                        _backgroundReturnValue = lReturnValue;

                        CloseSplash();
                    }, lCancellationToken.Token
                    );

                if (InvokingForm != null)
                {
                    // A disposed or disposing owner is dropped so ShowDialog opens the splash with
                    // no owner.
                    if (InvokingForm.IsDisposed | InvokingForm.Disposing)
                    {
                        InvokingForm = null;
                    }
                }
                if (_splashScreen.ShowDialog(InvokingForm) == DialogResult.Cancel && _backgroundTask.Status == TaskStatus.Running)
                {
                    try
                    {
                        lCancellationToken.Cancel();
                    }
                    catch { }
                    return false;
                }
            }
            finally
            {
                lCancellationToken.Dispose();
            }
            // Reached when the dialog closed normally or the task had stopped running, so these
            // are the fields the task last wrote.
            pDataSet = _backgroundDataSet;
            return _backgroundReturnValue.Successful;
        }

        /// <summary>
        /// Reads the table's column names from SysColumns by table id, orders them by name with
        /// objectid moved to the front, and selects those columns from the named table, optionally
        /// only the first 100 rows. Example: columns alias, name, objectid give "SELECT objectid,
        /// alias, name FROM t". pTableName is spliced into the SQL text and pTableId is bound as a
        /// parameter. pDataSet stays null when the column lookup fails or finds nothing.
        /// </summary>
        public DbFetchResult FillDataSetSortedColumnNamesBlocking(string pTableName, string pTableId, out DataSet pDataSet, bool pLimitTo100Rows)
        {
            DbFetchResult lRetVal = new DbFetchResult {Successful = true};
            pDataSet = null;

            //fetch column names
            DataSet lColumnNamesDataSet;
            DbFetchResult lResult = FillDataSetBlocking("SELECT ColName from SysColumns WHERE TabID=? ORDER BY ColName"
                , out lColumnNamesDataSet, false, pTableId);

            if (!lResult.Successful)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                lRetVal.Successful = false;
                lRetVal.ErrorDetails = lResult.ErrorDetails;
                lRetVal.SQLQuery = lResult.SQLQuery;
                Logger.Log("(error) fetching column names for table:" + pTableName + " in FillDataSetSortedColumnNamesBlocking on ConnectionADONETDatabaseFunctions:" + lRetVal.ErrorDetails, true, true, false, false, true);
                return lRetVal;
            }

            string lsql = "";
            // Walks the names in ColName order; objectid, matched case-insensitively, is put at
            // the front wherever it appears, and every other name is appended with ", ".
            foreach (DataRow lColumnRow in lColumnNamesDataSet.Tables[0].Rows)//naturally sorted
            {
                if (String.Compare("objectid", lColumnRow[0].ToString(), true) == 0)
                {
                    lsql = "objectid, " + lsql;
                }
                else
                {
                    lsql += lColumnRow[0] + ", ";
                }
            }

            // With no columns lsql is still empty, e.g. for a table id that SysColumns does not
            // hold.
            if (lsql.Length < 2)
            {
                lRetVal.Successful = false;
                lRetVal.ErrorDetails = "invalid empty query constructed in FillDataSetSortedColumnNamesBlocking for table =" + pTableName;
                Logger.Log("(warning) " + lRetVal.ErrorDetails, true, true, false, false);
                return lRetVal;
            }

            // Drops the final ", " left by the loop.
            lsql = lsql.Substring(0, lsql.Length - 2);
            if (pLimitTo100Rows)
            {
                // FIRST 100 is the Informix row-limit clause.
                lsql = "SELECT FIRST 100 " + lsql + " FROM " + pTableName;
            }
            else
            {
                lsql = "SELECT " + lsql + " FROM " + pTableName;
            }
            lResult = FillDataSetBlocking(lsql, out pDataSet);
            if (!lResult.Successful)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                lRetVal.Successful = false;
                lRetVal.ErrorDetails = lResult.ErrorDetails;
                lRetVal.SQLQuery = lResult.SQLQuery;
                Logger.Log("(error) fetching table data for: " + pTableName + " in FillDataSetSortedColumnNamesBlocking: " + lResult.ErrorDetails, true, true, false, false);
            }

            return lRetVal;
        }

        /// <summary>
        /// DataSet counterpart of FillTableBackground, with the same splash, cancel and hand-off
        /// steps, running FillDataSetBlocking on the task.
        /// </summary>
        public DbFetchResult FillDataSetBackground(String pQueryString, out DataSet pDataSet)
        {
            CancellationTokenSource lCancellationToken = new CancellationTokenSource();
            var lToken = lCancellationToken.Token;

            try
            {
                _backgroundDataSet = null;
                _backgroundTask = Task.Factory.StartNew(() =>
                    {
                        DataSet lDataSet;
                        var lReturnValue = FillDataSetBlocking(pQueryString, out lDataSet);
                        if (lToken.IsCancellationRequested) { return; }
                        _backgroundDataSet = lDataSet;
                        _backgroundReturnValue = lReturnValue;

                        CloseSplash();
                    }, lCancellationToken.Token
                    );

                if (_splashScreen.ShowDialog(InvokingForm) == DialogResult.Cancel)
                {
                    if (_backgroundTask.Status == TaskStatus.Running)
                    {
                        try
                        {
                            lCancellationToken.Cancel();
                        }
                        catch { }
                        pDataSet = new DataSet();
                        return new DbFetchResult { Successful = false, ErrorDetails = "Fetch cancelled by user" };
                    }
                }
            }
            finally
            {
                lCancellationToken.Dispose();
            }
            pDataSet = _backgroundDataSet;
            return _backgroundReturnValue;

        }
        /// <summary>
        /// Combo box item: ToString supplies the visible text, and ObjectId is the key the combo
        /// helpers compare against.
        /// </summary>
        private class ConnectionObject
        {
            private string DisplayName { get; set; }
            public string ObjectId { get; private set; }
            public ConnectionObject(string pDisplayName, string pObjectId)
            {
                DisplayName = pDisplayName;
                ObjectId = pObjectId;
            }
            public override string ToString()
            {
                return DisplayName;
            }
        }
        /// <summary>
        /// Checks whether an extension is taken in a partition and, if so, describes its owner.
        /// Only the first matching row is examined. The owner type comes from which parent column
        /// is non-empty, tested in order with later tests overriding earlier ones: contact or list,
        /// then global user, handler, location and subscriber, so a row with both a global user and
        /// a handler id counts as a handler. Returns true whenever a row exists, even when the
        /// description lookup fails.
        /// </summary>
        public bool ExtensionExists(string pDtmfAccessId, string pPartitionObjectId, out string pMatchDescription)
        {
            pMatchDescription = "";
            if (string.IsNullOrEmpty(pDtmfAccessId)) { return false; }

            DataTable lDataTable;
            DbFetchResult lFetchResult = FillDataTableBlocking("SELECT * from vw_DtmfaccessId WHERE DTMFAccessId=? AND PartitionObjectId=?", out lDataTable, false, pDtmfAccessId, pPartitionObjectId);
            if (!lFetchResult.Successful) { Logger.Log("(error) fetching data in CheckForExtensionConflict on ConnectionADONETDatabaseFunctions:" + lFetchResult.ToString(), true, true, false, false); return false; }

            if (lDataTable.Rows.Count == 0) { return false; }

            //Find type of object
            ObjectsTypesWithExtensions lObjectTypeReturn = ObjectsTypesWithExtensions.User;
            // If no parent column is filled, the type stays User with an empty id, and
            // GetObjectDescription then finds no row and reports "NO MATCH FOUND".
            string lObjectId = "";
            if (lDataTable.Rows[0]["parent_contactObjectId"].ToString().Length > 0) { lObjectTypeReturn = ObjectsTypesWithExtensions.Contact; lObjectId = lDataTable.Rows[0]["parent_contactObjectId"].ToString(); }
            else if (lDataTable.Rows[0]["parent_distributionListObjectId"].ToString().Length > 0) { lObjectTypeReturn = ObjectsTypesWithExtensions.PublicDistributionList; lObjectId = lDataTable.Rows[0]["parent_distributionListObjectId"].ToString(); }
            if (lDataTable.Rows[0]["parent_GlobalUserObjectId"].ToString().Length > 0) { lObjectTypeReturn = ObjectsTypesWithExtensions.User; lObjectId = lDataTable.Rows[0]["parent_GlobalUserObjectId"].ToString(); }
            if (lDataTable.Rows[0]["parent_HandlerObjectId"].ToString().Length > 0) { lObjectTypeReturn = ObjectsTypesWithExtensions.Handler; lObjectId = lDataTable.Rows[0]["parent_HandlerObjectId"].ToString(); }
            if (lDataTable.Rows[0]["parent_LocationObjectId"].ToString().Length > 0) { lObjectTypeReturn = ObjectsTypesWithExtensions.Location; lObjectId = lDataTable.Rows[0]["parent_LocationObjectId"].ToString(); }
            if (lDataTable.Rows[0]["parent_SubscriberObjectId"].ToString().Length > 0) { lObjectTypeReturn = ObjectsTypesWithExtensions.User; lObjectId = lDataTable.Rows[0]["parent_SubscriberObjectId"].ToString(); }

            //look up the object and get a nice location
            pMatchDescription = GetObjectDescription(lObjectId, lObjectTypeReturn);

            return true;
        }
        /// <summary>
        /// Builds "[Label] DisplayName x Extension" for an object; a user named Front Desk with
        /// extension 100 gives "[User] Front Desk x 100", and the " x " part is left off when the
        /// extension is empty. Handlers first read ObjectType from vw_Handler to choose between the
        /// call, name lookup and interview handler views. Lookup failures return error text rather
        /// than throwing, and no row returns "NO MATCH FOUND".
        /// </summary>
        public string GetObjectDescription(string pObjectId, ObjectsTypesWithExtensions pObjectType)
        {
            string lsql;
            string lReturnValue;
            switch (pObjectType)
            {

                case ObjectsTypesWithExtensions.Handler:
                    {
                        var lObjectType= GetSingleValueFromQuery("SELECT ObjectType FROM vw_Handler WHERE ObjectId=?", false, "", pObjectId);
                        if (lObjectType.Length == 0)
                        {
                            Logger.Log("(error) unable to get objectType for handler in GetObjectDescription on ConnectionObjectDatabaseFunctions.cs:" + pObjectId, true, true, false, false);
                            return "[Unknown Handler Type]";
                        }
                        // Only the ObjectType strings "3", "6" and "5" are recognized, each tied
                        // to one handler view; any other value is logged and reported as an
                        // unknown handler type.
                        if (lObjectType.Equals("3"))
                        {
                            lReturnValue = "[Call Hanlder] ";
                            lsql = "SELECT DisplayName, DTMFAccessId FROM vw_CallHandler WHERE ObjectId=?";
                        }
                        else if (lObjectType.Equals("6"))
                        {
                            lReturnValue = "[Name Lookup Hanlder] ";
                            lsql = "SELECT DisplayName, DTMFAccessId FROM vw_DirectoryHandler WHERE ObjectId=?";
                        }
                        else if (lObjectType.Equals("5"))
                        {
                            lReturnValue = "[Interview Hanlder] ";
                            lsql = "SELECT DisplayName, DTMFAccessId FROM vw_InterviewHandler WHERE ObjectId=?";
                        }
                        else
                        {
                            Logger.Log("(error) unknown handler type encountered in in GetObjectDescription on ConnectionObjectDatabaseFunctions.cs:"+lObjectType, true, true, false, false);
                            return "[Unknown Handler Type]";
                        }
                    }
                    break;
                case ObjectsTypesWithExtensions.User:
                    lReturnValue = "[User] ";
                    lsql = "SELECT DisplayName, DTMFAccessId FROM vw_GlobalUser WHERE ObjectId=?";
                    break;
                case ObjectsTypesWithExtensions.PublicDistributionList:
                    lReturnValue = "[Distribution List] ";
                    lsql = "SELECT DisplayName, DTMFAccessId FROM vw_DistributionList WHERE ObjectId=?";
                    break;
                case ObjectsTypesWithExtensions.Contact:
                    lReturnValue = "[Contact] ";
                    lsql = "SELECT DisplayName, DTMFAccessId FROM vw_Contact WHERE ObjectId=?";
                    break;
                case ObjectsTypesWithExtensions.Location:
                    lReturnValue = "[Location] ";
                    lsql = "SELECT DisplayName, DTMFAccessId FROM vw_Location WHERE ObjectId=?";
                    break;
                default:
                    Logger.Log("(error) invalid object type passed to GetObjectDescription:"+pObjectType, true, true, false, false);
                    return "(error) invalid object type passed to GetObjectDescription:" + pObjectType;
            }

            DataTable lDataTableDisplayName;
            DbFetchResult lFetchResult = FillDataTableBlocking(lsql, out lDataTableDisplayName, false, pObjectId);
            if (!lFetchResult.Successful) { Logger.Log("(error) fetching data in GetObjectDescription on ConnectionADONETDatabaseFunctions.cs:" + lFetchResult.ToString(), true, true, false, false); return "(error): "+ lFetchResult.ToString(); }

            if (lDataTableDisplayName.Rows.Count == 0) { Logger.Log("(error) no match found for object in GetObjectDescription on ConnectionADONETDatabaseFunctions with query=" + lFetchResult.SQLQuery, true, true, false, false); return "NO MATCH FOUND"; }

            // A NULL DisplayName appends nothing, since concatenating DBNull adds its empty text.
            lReturnValue += lDataTableDisplayName.Rows[0]["DisplayName"];
            if (lDataTableDisplayName.Rows[0]["DTMFAccessID"].ToString().Length > 0) { lReturnValue += " x "+ lDataTableDisplayName.Rows[0]["DTMFAccessId"];}

            return lReturnValue;
        }
    }
}
