/*
 * Creates, changes, deletes and looks up admin objects such as schedules, switches, users,
 * handlers, lists, partitions, search spaces and routing rules by calling stored procedures and
 * querying views through GlobalItems.CurrentConnectionServer.DatabaseFunctions. Every write
 * follows the same sequence on that shared object: StartNewCommand names a procedure,
 * AddCommandParam calls attach text values with an Informix type, and ExecuteProc runs it,
 * sometimes handing back the new object's id. Ids returned by the create methods feed the others,
 * e.g. a partition id from AddPartition goes into AddSearchSpace, AddUserTemplate and
 * AddDistributionList, and a schedule set id from AddSchedule goes into AddUserTemplate and
 * AddHandlerTemplate. Failures are written to Logger and reported as false, and no method catches
 * exceptions. Lookups either count matching rows, fill a DataTable, or return one value as a
 * string.
 */
using Calranex.Unity.Connection;
using System.Data;
using System;
using Calranex.Utility;
using IBM.Data.Informix;

namespace PartitionManager
{
    /// <summary>
    /// Declares no fields, so an instance carries no state of its own; everything it reads or
    /// writes goes through GlobalItems.CurrentConnectionServer, and two calls interleaved on the
    /// same DatabaseFunctions object would share one command being built.
    /// </summary>
    public class ServerDatabaseFunctionsOdbc
    {
        //Add new admin objects (schedule, switch, user, template, handler, distribution list, partition, search space... also see 'CopyScheduleContent' and 'AddMemberToDistributionList' and 'AddSearchSpace')
        public bool AddSchedule(string pScheduleName, out string pScheduleSetObjectId, out string pScheduleObjectId)
        {
            // Builds a schedule in three procedure calls: a schedule set, a schedule with the same
            // display name, then a map row joining the two. Each step needs the id returned by the
            // step before, so the order cannot change. Both objects are owned by the server's
            // PrimaryLocationObjectId, and the method stops with false at the first step that
            // fails.
            Logger.Log("Adding new schedule:" + pScheduleName);

            // Both out values are cleared first so that every early return leaves them empty; they
            // receive the real ids only at the end, once all three calls have worked.
            pScheduleSetObjectId = "";
            pScheduleObjectId = "";
            // The ids land in these locals first, which keeps the out parameters untouched until
            // the whole chain has succeeded.
            string scheduleSetObjectId;
            string scheduleObjectId;

            // AddCommandParam calls that follow attach to the command most recently started here,
            // so each StartNewCommand must come before its parameters and ExecuteProc must run
            // before the next StartNewCommand.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_ScheduleSetCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pScheduleName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pOwner_LocationObjectId", IfxType.VarChar, GlobalItems.CurrentConnectionServer.PrimaryLocationObjectId);
            // The out overload of ExecuteProc hands back the id the procedure created, here the
            // new schedule set's id.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out scheduleSetObjectId);
            if (!result.Successful)
            {
                Logger.Log("Error creating schedule set in AddSchedule on ServerDatabaseFunctions.cs:" + result.ToString());
                return false;
            }

            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_ScheduleCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pScheduleName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pOwner_LocationObjectId", IfxType.VarChar, GlobalItems.CurrentConnectionServer.PrimaryLocationObjectId);
            // Every schedule made here is a non-holiday one. The flag goes as the text "0" with
            // type SmallInt, the same way all numeric values in this class are passed as strings.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pIsHoliday", IfxType.SmallInt, "0");
            result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out scheduleObjectId);
            if (!result.Successful)
            {
                Logger.Log("Error creating schedule in AddSchedule on ServerDatabaseFunctions.cs:" + result.ToString());
                return false;
            }

            // The map row links the schedule to the set using the two ids gathered above;
            // GetScheduleFromScheduleSet reads this same link back from vw_ScheduleSetMemberMap.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_ScheduleSetMemberMapCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pScheduleObjectID", IfxType.Char, scheduleObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pScheduleSetObjectID", IfxType.Char, scheduleSetObjectId);
            // This step creates no object whose id is needed, so the overload without an out id is
            // used.
            result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("Error associating schedule and schedule set in AddSchedule on ServerDatabaseFunctions.cs:" + result.ToString());
                return false;
            }
            pScheduleSetObjectId = scheduleSetObjectId;
            pScheduleObjectId = scheduleObjectId;
            Logger.Log("Created schedule:" + pScheduleName);
            // Every failing path has already returned, so this value is true whenever it is
            // reached.
            return result.Successful;
        }

        /// <summary>
        /// Reads every detail row of the source schedule from vw_ScheduleDetail and recreates each
        /// one under the target schedule through csp_scheduledetailcreate. The target schedule must
        /// already exist, for instance one made by AddSchedule. A source with no detail rows copies
        /// nothing and returns true.
        /// </summary>
        public bool CopyScheduleContent(string pSourceScheduleObjectId, string pTargetScheduleObjectId)
        {
            DataTable scheduleContent;
            string paramObjectid;
            // The source id is bound to the ? placeholder rather than pasted into the SQL text.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("SELECT * FROM vw_ScheduleDetail WHERE ScheduleOBjectId=?", out scheduleContent, false, pSourceScheduleObjectId);
            if (!result.Successful)
            {
                Logger.Log("Error fetching schedule detail in CopyScheduleContent:" + result.ToString());
                return false;
            }
            // Each row becomes its own command. At the first failing row the method returns false,
            // so rows before it stay copied and rows after it are never tried. Example: with five
            // detail rows and the third failing, the target keeps two new rows.
            foreach (DataRow row in scheduleContent.Rows)
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_scheduledetailcreate", true);
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pScheduleObjectId", IfxType.Char, pTargetScheduleObjectId);
                //Create flags, dates, times, subject, etc.
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDialableMtgId", IfxType.VarChar, row["DialableMtgId"].ToString());
                // Each column is handed over as text through ToString, so a DBNull column arrives
                // as an empty string. All values are copied as they are, LastModified included, so
                // the copy carries the source row's timestamps.
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDirectoryId", IfxType.NVarChar, row["DirectoryId"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pEndDate", IfxType.DateTime, row["EndDate"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pEndTime", IfxType.Integer, row["EndTime"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pIsActiveFriday", IfxType.SmallInt, row["IsActiveFriday"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pIsActiveMonday", IfxType.SmallInt, row["IsActiveMonday"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pIsActiveSaturday", IfxType.SmallInt, row["IsActiveSaturday"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pIsActiveSunday", IfxType.SmallInt, row["IsActiveSunday"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pIsActiveThursday", IfxType.SmallInt, row["IsActiveThursday"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pIsActiveTuesday", IfxType.SmallInt, row["IsActiveTuesday"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pIsActiveWednesday", IfxType.SmallInt, row["IsActiveWednesday"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pLastModified", IfxType.DateTime, row["LastModified"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pMeetingServerId", IfxType.Char, row["MeetingServerId"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pStartDate", IfxType.DateTime, row["StartDate"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pStartTime", IfxType.Integer, row["StartTime"].ToString());
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pSubject", IfxType.NVarChar, row["Subject"].ToString());
                // The id of each new detail row comes back in paramObjectid but is never read;
                // only success is checked.
                result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out paramObjectid);
                if (!result.Successful)
                {
                    Logger.Log("Error creating schedule detail in CopyScheduleContent:" + result.ToString());
                    return false;
                }
            }
            // The table is disposed only after the loop has finished.
            scheduleContent.Dispose();
            return true;
        }

        /// <summary>
        /// Creates a media switch from nothing but a display name and returns its id through the
        /// out parameter; AddUserTemplate and AddHandlerTemplate take that id.
        /// </summary>
        public bool AddMediaSwitch(string pSwitchName, out string pMediaSwitchObjectId)
        {
            // Both the start and the outcome are logged, so the log shows the attempt even when
            // the call then fails.
            Logger.Log("Adding new media switch:" + pSwitchName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_MediaSwitchCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pSwitchName);

            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pMediaSwitchObjectId);
            if (result.Successful)
            {
                Logger.Log("Added media switch:" + pSwitchName);
            }
            else
            {
                Logger.Log("(error) adding media switch:" + result.ToString());
            }
            return result.Successful;
        }

        //Add user, user template, handler, and handler template

        public bool AddUser(string pUserTemplateObjectId, string pDisplayName, string pAlias, string pPrimaryExtension, string pFirstName, string pLastName, string pMailstoreObjectId, out string pSubscriberObjectId)
        {
            // Creates a subscriber from an existing user template through csp_SubscriberCreate.
            // The primary extension is sent as the DTMF access id, and the mailbox store id can
            // come from GetMailstoreFromTemplate for the same template.
            Logger.Log("Adding new user:" + pAlias);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_SubscriberCreate", true);

            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pDisplayName);
            // The alias is stored lower-case, matching UserExists and GetUsersByAlias, which both
            // compare lower-cased aliases. pAlias must not be null, since ToLower would throw
            // before any database call.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pAlias", IfxType.VarChar, pAlias.ToLower());
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pTemplateObjectId", IfxType.Char, pUserTemplateObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDTMFAccessID", IfxType.VarChar, pPrimaryExtension);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pFirstName", IfxType.VarChar, pFirstName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pLastName", IfxType.VarChar, pLastName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pMailboxStoreObjectId", IfxType.Char, pMailstoreObjectId);
            // Unlike the other create methods, this one passes "pobjectid" to ExecuteProc along
            // with the out variable that receives the new subscriber's id.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pSubscriberObjectId, "pobjectid");
            if (result.Successful)
            {
                Logger.Log("User added:" + pAlias);
            }
            else
            {
                Logger.Log("(error) adding user:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Sets the exit action on either a user template or a user, choosing the modify procedure
        /// by pIsTemplate. The four parameters are the same in both cases, so pUserObjectId must be
        /// an id of the kind pIsTemplate names.
        /// </summary>
        public bool UpdateUserExitAction(bool pIsTemplate, string pUserObjectId, int pAction, string pTargetConversation, string pTargetHandlerObjectId)
        {
            if (pIsTemplate)
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_SubscriberTemplateModify", true);
            }
            else
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_SubscriberModify", true);
            }
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pUserObjectId);
            // The action number is sent as its decimal text in a SmallInt parameter.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pExit_Action", IfxType.SmallInt, pAction.ToString());
            // Both targets are always attached, even when empty, whereas AddRoutingRule leaves
            // empty targets out of its command.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pExit_TargetConversation", IfxType.VarChar, pTargetConversation);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pExit_TargetHandlerObjectId", IfxType.VarChar, pTargetHandlerObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("User exit action update failed:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Creates a user template in the given partition, then finds the call handler linked to it
        /// in vw_SubscriberTemplate and sets that handler's schedule set. The schedule set is not
        /// part of the template create call, so the second step is the only place it is applied.
        /// </summary>
        public bool AddUserTemplate(string pTemplateName, string pTemplateAlias, string pCosObjectId, string pPartitionObjectId, string pSearchSpaceObjectId, string pMediaSwitchObjectId, string pScheduleSetObjectId, string pMailstoreObjectId, out string pUserTemplateObjectId)
        {
            Logger.Log("Adding new user template:" + pTemplateName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_SubscriberTemplateCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pTemplateName);
            // The alias is lower-cased to match UserTemplateExists, which compares lower-cased
            // aliases; pTemplateAlias must not be null.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pAlias", IfxType.VarChar, pTemplateAlias.ToLower());
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pPartitionObjectId", IfxType.Char, pPartitionObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pMediaSwitchObjectId", IfxType.Char, pMediaSwitchObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pMailboxStoreObjectId", IfxType.Char, pMailstoreObjectId);
            // One search space id fills both the by-name and the by-extension search space of the
            // template.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pSearchByNameSearchSpaceObjectId", IfxType.Char, pSearchSpaceObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pSearchByExtensionSearchSpaceObjectId", IfxType.Char, pSearchSpaceObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pCosObjectId", IfxType.Char, pCosObjectId);

            // From here on the out id holds the new template even if a later step fails, so a
            // false result can arrive together with a real template id.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pUserTemplateObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) AddUerTemplate failed:" + result.ToString());
                return false;
            }

            string query = "Select CallHandlerObjectId FROM vw_SubscriberTemplate WHERE ObjectId=?";
            // The lookup uses the id just returned, so it can only run after the create call has
            // succeeded.
            string templateHandlerObjectId = GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetSingleValueFromQuery(query, false, "", pUserTemplateObjectId);

            // An empty lookup ends the method with false and, unlike the other failure paths here,
            // writes no log line.
            if (string.IsNullOrEmpty(templateHandlerObjectId))
            {
                return false;
            }

            // The same procedure is used by UpdateCallHandlerAfterMessageAction for handler types
            // other than 0 and 1; here only the schedule set is changed.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_CallHandlerPrimaryTemplateModify", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, templateHandlerObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pScheduleSetObjectId", IfxType.Char, pScheduleSetObjectId);

            result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) failed updating user template's primary call handler template:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Creates a call handler template tied by id to a media switch, partition, search space,
        /// recipient user and schedule set, and returns its id. Every parameter is sent even when
        /// empty; AddCallHandler then builds handlers from the returned template.
        /// </summary>
        public bool AddHandlerTemplate(string pTemplateName, string pMediaSwitchObjectId, string pPartitionObjectId, string pSearchSpaceObjectId, string pRecipientUserObjectId, string pScheduleSetObjectId, out string pHandlerTemplateObjectId)
        {
            Logger.Log("Adding new call handler template:" + pTemplateName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_CallHandlerTemplateCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pTemplateName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pMediaSwitchObjectId", IfxType.Char, pMediaSwitchObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pPartitionObjectId", IfxType.Char, pPartitionObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pCallSearchSpaceObjectId", IfxType.Char, pSearchSpaceObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pRecipient_SubscriberObjectID", IfxType.Char, pRecipientUserObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pScheduleSetObjectId", IfxType.Char, pScheduleSetObjectId);

            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pHandlerTemplateObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) adding call handler template:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Creates a call handler from a handler template, such as one from AddHandlerTemplate or
        /// GetCallHandlerTemplateFromPartition. The DTMF access id and the two recipient ids are
        /// optional, and if both recipient ids are given both parameters are sent.
        /// </summary>
        public bool AddCallHandler(string pTemplateObjectId, string pHandlerName, string pDtmfAccessId, out string pHandlerObjectId, string pRecipient_SubscriberObjectId = "", string pRecipient_DistributionListObjectId = "")
        {
            Logger.Log("Adding new call handler:" + pHandlerName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_CallHandlerCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pTemplateObjectId", IfxType.VarChar, pTemplateObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pHandlerName);
            // An empty or null value leaves the parameter out of the command entirely. Example:
            // AddCallHandler(t, "Main", "", out id) sends only pTemplateObjectId and pDisplayName.
            if (!string.IsNullOrEmpty(pDtmfAccessId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDtmfAccessId", IfxType.VarChar, pDtmfAccessId);
            }
            if (!string.IsNullOrEmpty(pRecipient_SubscriberObjectId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pRecipient_SubscriberObjectId", IfxType.Char, pRecipient_SubscriberObjectId);
            }
            if (!string.IsNullOrEmpty(pRecipient_DistributionListObjectId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pRecipient_DistributionListObjectId", IfxType.Char, pRecipient_DistributionListObjectId);
            }
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pHandlerObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) adding new call handler:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Sets the after-message action, target conversation and target handler on a regular
        /// handler, a handler template or a primary template. The id must belong to the kind
        /// pHandlerType selects, because the same four parameters are sent to whichever procedure
        /// is chosen.
        /// </summary>
        public bool UpdateCallHandlerAfterMessageAction(int pHandlerType, string pCallHandlerObjectId, int pAction, string pTargetConversation, string pTargetHandlerObjectId)
        {
            //Handler type is 1 for templates, 0 for regular call handlers, anything else for primary templates
            if (pHandlerType == 1)
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_CallHandlerTemplateModify", true);
            }
            else if (pHandlerType == 0)
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_CallHandlerModify", true);
            }
            else
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_CallHandlerPrimaryTemplateModify", true);
            }
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pCallHandlerObjectId);
            // As in the other update methods, the action number travels as its decimal text in a
            // SmallInt parameter.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pAfterMessage_Action", IfxType.SmallInt, pAction.ToString());
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pAfterMessage_TargetConversation", IfxType.VarChar, pTargetConversation);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pAfterMessage_TargetHandlerObjectId", IfxType.VarChar, pTargetHandlerObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in UpdateCallHandlerAfterMessageAction:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Changes the menu entry for one touchtone key on one call handler, identified by the
        /// handler id together with pKeyName. Each call updates a single key, so setting a whole
        /// menu takes one call per key.
        /// </summary>
        public bool UpdateMenuEntry(string pCallHandlerObjectId, string pKeyName, int pAction, string pTargetConversation, string pTargetHandlerObjectId, bool pLocked = false)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_MenuEntryModify", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pCallHandlerObjectId", IfxType.Char, pCallHandlerObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pTouchtoneKey", IfxType.Char, pKeyName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pAction", IfxType.SmallInt, pAction.ToString());
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pTargetConversation", IfxType.VarChar, pTargetConversation);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pTargetHandlerObjectId", IfxType.VarChar, pTargetHandlerObjectId);
            // pLocked defaults to false and is turned into an integer by
            // ConnectionAdoNetDatabaseFunctions.IntFromBool before being sent as text.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pLocked", IfxType.SmallInt, ConnectionAdoNetDatabaseFunctions.IntFromBool(pLocked).ToString());
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in UpdateMenuEntry:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Creates a distribution list in a partition and returns its id. Every list made here is
        /// sent with pIsPublic 1 and pAllowContacts 0, and the caller cannot choose other values.
        /// Members are added afterwards, one call each, through AddMemberToDistributionList.
        /// </summary>
        public bool AddDistributionList(string pPartitionObjectId, string pListName, string pListAlias, string pDtmfAccessId, out string pPublicListObjectId)
        {
            Logger.Log("Adding new distribution list:" + pListName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_DistributionListCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pPartitionObjectId", IfxType.VarChar, pPartitionObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pListName);
            // Lower-casing matches DistributionListExists, which compares lower-cased aliases;
            // pListAlias must not be null.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pAlias", IfxType.VarChar, pListAlias.ToLower());
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDTMFAccessId", IfxType.VarChar, pDtmfAccessId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pAllowContacts", IfxType.SmallInt, "0");
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pIsPublic", IfxType.SmallInt, "1");
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pPublicListObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in AddDistributionList:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Adds one subscriber to a list, sending the subscriber id as pMemberGlobalUserObjectId.
        /// </summary>
        public bool AddMemberToDistributionList(string pDistributionListObjectId, string pSubscriberObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_DistributionListMemberCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDistributionListObjectId", IfxType.Char, pDistributionListObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pMemberGlobalUserObjectId", IfxType.Char, pSubscriberObjectId);
            string paramObjectId;
            // The id ExecuteProc returns for the membership is read into a local and dropped.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out paramObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in AddMemberToDistributionList:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Creates a partition from a name and returns its id, which AddSearchSpace,
        /// AddUserTemplate, AddHandlerTemplate, AddDistributionList, AddInterviewer and
        /// AddDirectoryHandler take as input.
        /// </summary>
        public bool AddPartition(string pPartitionName, out string pPartitionObjectId)
        {
            Logger.Log("Adding new partition:" + pPartitionName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_PartitionCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pName", IfxType.VarChar, pPartitionName);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pPartitionObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in AddPartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Creates a search space and then adds each given partition to it. Passing no partition
        /// ids gives an empty search space. False comes back when any of it fails.
        /// </summary>
        public bool AddSearchSpace(string pSearchSpaceName, out string pSearchSpaceObjectId, params string[] pPartitionObjectIds)
        {
            // The search space is created before any member because every member row needs its id.
            Logger.Log("Adding new search space:" + pSearchSpaceName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_SearchSpaceCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pName", IfxType.VarChar, pSearchSpaceName);
            
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pSearchSpaceObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in AddSearchSpace:" + result.ToString());
                // Once the search space exists, the out id is set and the method goes on to add members.
                return false;
            }
            string paramObjectId;
            // Starts true and can only turn false, so one failed partition out of several still
            // yields false while the others stay added.
            bool allPartitionsAdded = true;
            foreach (string id in pPartitionObjectIds)
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_SearchSpaceMemberCreate", true);
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pPartitionObjectId", IfxType.Char, id);
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pSearchSpaceObjectId", IfxType.Char, pSearchSpaceObjectId);
                // Every member gets sort order 1, so the order of pPartitionObjectIds is not
                // passed on. Example: ids A, B and C all receive pSortOrder 1.
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pSortOrder", IfxType.Integer, "1");
                result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out paramObjectId);
                // A failed member add is logged and the loop moves on to the next partition. The
                // method then returns false at the end.
                if (!result.Successful)
                {
                    Logger.Log("(error) adding partition to search space in AddSearchSpace:" + result.ToString());
                    allPartitionsAdded = false;
                }
            }
            return allPartitionsAdded;
        }

        /// <summary>
        /// Creates an interview handler in a partition and returns its id. A recipient, either a
        /// user or a distribution list, is required; when both are given, both parameters are sent.
        /// </summary>
        public bool AddInterviewer(string pDisplayName, string pDtmfAccessId, string pPartitionObjectId, out string pInterviewerObjectId, string pRecipient_SubscriberObjectId = "", string pRecipient_DistributionListObjectId = "")
        {
            Logger.Log("Adding new interview handler:" + pDisplayName);
            // C# requires an out parameter to be set before any return, and the recipient check
            // below can return early.
            pInterviewerObjectId = "";
            // The check runs before StartNewCommand, so nothing is sent to the database when both
            // recipients are empty.
            if (string.IsNullOrEmpty(pRecipient_DistributionListObjectId) && string.IsNullOrEmpty(pRecipient_SubscriberObjectId))
            {
                Logger.Log("(error) adding interviewer, no recipient pass into AddInterviewer on ServerDatabaseFunctionsOdbc.cs");
                return false;
            }

            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_InterviewHandlerCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pDisplayName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pPartitionObjectId", IfxType.Char, pPartitionObjectId);

            // Optional values are added only when present, the same pattern AddCallHandler uses.
            if (!string.IsNullOrEmpty(pDtmfAccessId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDtmfAccessId", IfxType.VarChar, pDtmfAccessId);
            }

            if (!string.IsNullOrEmpty(pRecipient_SubscriberObjectId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pRecipient_SubscriberObjectId", IfxType.Char, pRecipient_SubscriberObjectId);
            }
            if (!string.IsNullOrEmpty(pRecipient_DistributionListObjectId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pRecipient_DistributionListObjectId", IfxType.Char, pRecipient_DistributionListObjectId);
            }
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pInterviewerObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in AddInterviewer:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Creates a directory handler in a partition and returns its id; the DTMF access id is
        /// optional and left out when empty.
        /// </summary>
        public bool AddDirectoryHandler(string pDisplayName, string pDtmfAccessId, string pPartitionObjectId, bool pVoiceEnabled, out string pDirectoryHandlerObjectId)
        {
            Logger.Log("Adding new directory handler:" + pDisplayName);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_DirectoryHandlerCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pDisplayName);
            // The bool is mapped inline to "1" or "0", whereas UpdateMenuEntry converts its bool
            // through IntFromBool.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pVoiceEnabled", IfxType.SmallInt, pVoiceEnabled ? "1" : "0");
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pPartitionObjectId", IfxType.Char, pPartitionObjectId);
            if (!string.IsNullOrEmpty(pDtmfAccessId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDtmfAccessId", IfxType.VarChar, pDtmfAccessId);
            }
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pDirectoryHandlerObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in AddDirectoryHandler:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Creates a routing rule that searches pSearchScopeObjectId and routes with pAction to a
        /// conversation, a handler or both. Conditions are added afterwards with
        /// AddRoutingRuleCondition, using the returned rule id.
        /// </summary>
        public bool AddRoutingRule(string pDisplayName, int pAction, string pTargetConversation, string pTargetHandlerObjectId, string pSearchScopeObjectId, int pType, out string pRoutingRuleObjectId)
        {
            Logger.Log(string.Format("Adding new routing rule, type=[{0}], name=[{1}]", pType.ToString(),pDisplayName));
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_RoutingRuleCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pDisplayName", IfxType.VarChar, pDisplayName);
            // pCallType is fixed at 2 for every rule made here; only pType comes from the caller.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pCallType", IfxType.SmallInt, "2");
            // pType is sent as given; GetDirectRoutingRulesBySearchSpace and
            // GetForwardedRoutingRulesBySearchSpace filter on the rule's Type column.
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pType", IfxType.SmallInt, pType.ToString());
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pSearchSpaceObjectId", IfxType.Char, pSearchScopeObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pRoute_Action", IfxType.SmallInt, pAction.ToString());
            // Empty targets are left out of the command rather than sent as empty strings.
            if (!string.IsNullOrEmpty(pTargetConversation))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pRoute_TargetConversation", IfxType.VarChar, pTargetConversation);
            }
            if (!string.IsNullOrEmpty(pTargetHandlerObjectId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pRoute_TargetHandlerObjectId", IfxType.VarChar, pTargetHandlerObjectId);
            }
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out pRoutingRuleObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in AddRoutingRule:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Adds one condition to an existing routing rule, so a rule with several conditions needs
        /// one call each. pOperator and pParameter go as SmallInt text and pOperandValue as
        /// VarChar.
        /// </summary>
        public bool AddRoutingRuleCondition(string pRoutingRuleObjectId, string pOperandValue, int pOperator, int pParameter)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_RoutingRuleConditionCreate", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pRoutingRuleObjectId", IfxType.Char, pRoutingRuleObjectId);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pOperator", IfxType.SmallInt, pOperator.ToString());
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pParameter", IfxType.SmallInt, pParameter.ToString());
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pOperandValue", IfxType.VarChar, pOperandValue);
            string paramObjectId;
            // The new condition's id lands in paramObjectId and is not used.
            var result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc(out paramObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in AddroutingRuleCondition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a schedule set by id. AddSchedule creates both a set and a schedule; the
        /// schedule id for RemoveSchedule can be read with GetScheduleFromScheduleSet, which needs
        /// the set id and so has to run before this delete if that map row goes with the set.
        /// </summary>
        public bool RemoveScheduleSet(string pScheduleSetObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_ScheduleSetDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pScheduleSetObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveScheduleSet:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a schedule by its own id, not by the id of the set that holds it.
        /// </summary>
        public bool RemoveSchedule(string pScheduleObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_ScheduleDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pScheduleObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveSchedule:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a partition by id; like the other Remove methods it sends only pObjectId and
        /// reports success as a bool.
        /// </summary>
        public bool RemovePartition(string pPartitionObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_PartitionDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pPartitionObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemovePartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a search space by id and logs the result when it fails.
        /// </summary>
        public bool RemoveSearchSpace(string pSearchSpaceObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_SearchSpaceDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pSearchSpaceObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveSearchSpace:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes an interview handler. A non-empty replacement id is sent as
        /// pReplacementInterviewHandlerObjectId, and an empty one leaves that parameter out.
        /// </summary>
        public bool RemoveInterviewer(string pInterviewerObjectId, string pReplacementInterviewerObjectId = "")
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_InterviewHandlerDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pInterviewerObjectId);
            if (!string.IsNullOrEmpty(pReplacementInterviewerObjectId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pReplacementInterviewHandlerObjectId", IfxType.Char, pReplacementInterviewerObjectId);
            }
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveInterviewer:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a directory handler, sending a replacement handler id only when one is given.
        /// </summary>
        public bool RemoveDirectoryHandler(string pDirectoryHandlerObjectId, string pReplacementDirectoryHandlerObjectId = "")
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_DirectoryHandlerDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pDirectoryHandlerObjectId);
            if (!string.IsNullOrEmpty(pReplacementDirectoryHandlerObjectId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pReplacementDirectoryHandlerObjectId", IfxType.Char, pReplacementDirectoryHandlerObjectId);
            }
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveDirectoryHandler:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a call handler, sending pReplacementCallHandlerObjectId only when a replacement
        /// id is given.
        /// </summary>
        public bool RemoveCallHandler(string pHandlerObjectId, string pReplacementHandlerObjectId = "")
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_CallHandlerDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pHandlerObjectId);
            if (!string.IsNullOrEmpty(pReplacementHandlerObjectId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pReplacementCallHandlerObjectId", IfxType.Char, pReplacementHandlerObjectId);
            }
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveCallHandler:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a call handler template by id; unlike RemoveCallHandler, it sends no
        /// replacement.
        /// </summary>
        public bool RemoveHandlerTemplate(string pHandlerTemplateObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_CallHandlerTemplateDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pHandlerTemplateObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveHandlerTemplate:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a user. The replacement id has no default value here, yet passing null or ""
        /// still leaves pReplacementSubscriberObjectId out of the command.
        /// </summary>
        public bool RemoveUser(string pUserObjectId, string pReplacementUserObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_SubscriberDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pUserObjectId);
            if (!string.IsNullOrEmpty(pReplacementUserObjectId))
            {
                GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pReplacementSubscriberObjectId", IfxType.Char, pReplacementUserObjectId);
            }
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveUser:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a user template by id and logs the result when it fails.
        /// </summary>
        public bool RemoveUserTemplate(string pUserTemplateObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_SubscriberTemplateDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pUserTemplateObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveUserTemplate:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a media switch by id and logs the result when it fails.
        /// </summary>
        public bool RemoveMediaSwitch(string pMediaSwitchObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_MediaSwitchDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pMediaSwitchObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveMediaSwitch:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a distribution list by id and logs the result when it fails.
        /// </summary>
        public bool RemoveDistributionList(string pDistributionListObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_DistributionListDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pDistributionListObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveDistributionList:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Deletes a routing rule by id; its conditions are not removed by any separate call here.
        /// </summary>
        public bool RemoveRoutingRule(string pRoutingRuleObjectId)
        {
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.StartNewCommand("csp_RoutingRuleDelete", true);
            GlobalItems.CurrentConnectionServer.DatabaseFunctions.AddCommandParam("pObjectId", IfxType.Char, pRoutingRuleObjectId);
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.ExecuteProc();
            if (!result.Successful)
            {
                Logger.Log("(error) in RemoveRoutingRule:" + result.ToString());
            }
            return result.Successful;
        }

        #region ItemsExist(Schedule, User, UserTemplate, etc)
        /// <summary>
        /// Exact match that ignores case: the database lower-cases DisplayName with fn_tolower and
        /// the argument is lower-cased in C#. Example: "Main Menu" and "MAIN menu" count the same
        /// rows. Any count above zero gives true, and pDisplayName must not be null.
        /// </summary>
        public bool CallHandlerExists(string pDisplayName)
        {
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_CallHandler WHERE fn_tolower(DisplayName) = ?", pDisplayName.ToLower()) > 0;
        }

        /// <summary>
        /// Checks schedule sets, not schedules, and compares against the displaynamelowercase
        /// column instead of applying fn_tolower. AddSchedule gives the set and the schedule the
        /// same name, so a name created there is found here.
        /// </summary>
        public bool ScheduleExists(string pDisplayName)
        {
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_ScheduleSet WHERE displaynamelowercase = ?", pDisplayName.ToLower()) > 0;
        }

        /// <summary>
        /// Uses LIKE with the lower-cased argument as the pattern, so % and _ in it act as
        /// wildcards. Example: "main%" matches "Main Hours" and "main", while "main" alone matches
        /// only that name ignoring case. The table holds DisplayName and ObjectId from vw_Schedule.
        /// </summary>
        public bool GetSchedulesByName(string pScheduleName, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, ObjectId FROM vw_Schedule WHERE fn_tolower(DisplayName) LIKE ?", out pTable, false, pScheduleName.ToLower());
            if (!result.Successful)
            {
                Logger.Log("(error) in GetSchedulesByName:" + result.ToString());
            }
            return result.Successful;
        }

        public bool UserTemplateExists(string pAlias)
        {
            // Matches on the template alias, not its display name; AddUserTemplate stores aliases
            // lower-case.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_SubscriberTemplate WHERE fn_tolower(Alias) = ?", pAlias.ToLower()) > 0;
        }

        public bool HandlerTemplateExists(string pDisplayName)
        {
            // Matches handler templates by display name, ignoring case, as the other Exists
            // methods do.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_CallHandlerTemplate WHERE fn_tolower(DisplayName) = ?", pDisplayName.ToLower()) > 0;
        }

        public bool InterviewerExists(string pDisplayName)
        {
            // Matches interview handlers by display name, ignoring case.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_InterviewHandler WHERE fn_tolower(DisplayName) = ?", pDisplayName.ToLower()) > 0;
        }

        public bool DirectoryHandlerExists(string pDisplayName)
        {
            // Matches directory handlers by display name, ignoring case.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_DirectoryHandler WHERE fn_tolower(DisplayName) = ?", pDisplayName.ToLower()) > 0;
        }

        public bool PartitionExists(string pName)
        {
            // Matches on the partition's name column, which AddPartition fills from
            // pPartitionName.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_Partition WHERE fn_tolower(name) = ?", pName.ToLower()) > 0;
        }

        public bool SearchSpaceExists(string pDisplayName)
        {
            // Matches on the search space Name column, the value AddSearchSpace sends as pName.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_SearchSpace WHERE fn_tolower(Name) = ?", pDisplayName.ToLower()) > 0;
        }

        public bool DistributionListExists(string pAlias)
        {
            // Matches distribution lists by alias, not display name, ignoring case.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_DistributionList WHERE fn_tolower(alias) = ?", pAlias.ToLower()) > 0;
        }

        public bool UserExists(string pAlias)
        {
            // Matches users by alias, ignoring case; AddUser stores aliases lower-case.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_Subscriber WHERE fn_tolower(Alias) = ?", pAlias.ToLower()) > 0;
        }

        public bool SwitchExists(string pDisplayName)
        {
            // Matches media switches by display name, ignoring case.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_MediaSwitch WHERE fn_tolower(DisplayName) = ?", pDisplayName.ToLower()) > 0;
        }

        public bool RoutingRuleExists(string pDisplayName)
        {
            // Matches routing rules by display name, ignoring case.
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetCount("Select COUNT(*) FROM vw_RoutingRule WHERE fn_tolower(DisplayName) = ?", pDisplayName.ToLower()) > 0;
        }
        #endregion

        /// <summary>
        /// Returns the ObjectID of a subscriber template in the partition as a string;
        /// AddUserTemplate shows the pattern of testing such a result with string.IsNullOrEmpty.
        /// </summary>
        public string GetUserTemplateFromPartition(string pPartitionObjectId)
        {
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetSingleValueFromQuery("Select ObjectID FROM vw_SubscriberTemplate WHERE PartitionObjectId = ?", false, "", pPartitionObjectId);
        }

        /// <summary>
        /// Returns the ObjectID of a call handler template in the partition, which AddCallHandler
        /// can take as its template.
        /// </summary>
        public string GetCallHandlerTemplateFromPartition(string pPartitionObjectId)
        {
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetSingleValueFromQuery("Select ObjectID FROM vw_CallHandlerTemplate WHERE PartitionObjectId = ?", false,  "", pPartitionObjectId);
        }

        /// <summary>
        /// Returns the template's mailbox store id, suitable as pMailstoreObjectId for AddUser.
        /// </summary>
        public string GetMailstoreFromTemplate(string pTemplateObjectId)
        {
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetSingleValueFromQuery("Select MailboxStoreObjectID FROM vw_SubscriberTemplate WHERE ObjectId = ?", false,  "", pTemplateObjectId);
        }

        /// <summary>
        /// Fills a table with alias, names, DTMF access id and ObjectId for every subscriber in the
        /// partition.
        /// </summary>
        public bool GetUsersByPartition(string pPartitionObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select Alias, FirstName, LastName, DisplayName, DTMFAccessID, ObjectId FROM vw_Subscriber WHERE PartitionObjectId=?", out pTable, false, pPartitionObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetUsersByPartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Reads from vw_CallHandlerNonprimary, not vw_CallHandler, which CallHandlerExists counts.
        /// </summary>
        public bool GetCallHandlersByPartition(string pPartitionObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, DTMFAccessID, ObjectId FROM vw_CallHandlerNonprimary WHERE PartitionObjectId=?", out pTable, false, pPartitionObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetCallHandlersByPartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Fills a table with alias, display name and ObjectId of the user templates in the
        /// partition.
        /// </summary>
        public bool GetUserTemplatesByPartition(string pPartitionObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select Alias, DisplayName, ObjectId FROM vw_SubscriberTemplate WHERE PartitionObjectId=?", out pTable, false, pPartitionObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetUserTemplatesByPartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Fills a table with display name and ObjectId of the call handler templates in the
        /// partition.
        /// </summary>
        public bool GetHandlerTemplatesByPartition(string pPartitionObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, ObjectId FROM vw_CallHandlerTemplate WHERE PartitionObjectId=?", out pTable, false, pPartitionObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetHandlerTemplatesByPartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Fills a table with display name, DTMF access id and ObjectId of the interview handlers
        /// in the partition.
        /// </summary>
        public bool GetInterviewersByPartition(string pPartitionObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, DTMFAccessID, ObjectId FROM vw_InterviewHandler WHERE PartitionObjectId=?", out pTable, false, pPartitionObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetInterviewersByPartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Fills a table with display name, DTMF access id and ObjectId of the directory handlers
        /// in the partition.
        /// </summary>
        public bool GetDirectoryHandlersByPartition(string pPartitionObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, DTMFAccessID, ObjectId FROM vw_DirectoryHandler WHERE PartitionObjectId=?", out pTable, false, pPartitionObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetDirectoryHandlersByPartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Fills a table with alias, display name, DTMF access id and ObjectId of the distribution
        /// lists in the partition.
        /// </summary>
        public bool GetDistributionListsByPartition(string pPartitionObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select Alias, DisplayName, DTMFAccessID, ObjectId FROM vw_DistributionList WHERE PartitionObjectId=?", out pTable, false, pPartitionObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetDistributionListsByPartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Fills a table with the display name and ObjectId of the switch that has this id.
        /// </summary>
        public bool GetSwitch(string pObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, ObjectId FROM vw_MediaSwitch WHERE ObjectId=?", out pTable, false, pObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetSwitch:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Looks up a schedule by id in vw_Schedule; a schedule set id will not match here.
        /// </summary>
        public bool GetSchedule(string pObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, ObjectId FROM vw_Schedule WHERE ObjectId=?", out pTable, false, pObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetSchedule:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Reads the schedule linked to a set through the map row AddSchedule creates in its last
        /// step.
        /// </summary>
        public string GetScheduleFromScheduleSet(string pScheduleSetObjectId)
        {
            return GlobalItems.CurrentConnectionServer.DatabaseFunctions.GetSingleValueFromQuery("SELECT ScheduleObjectId FROM vw_ScheduleSetMemberMap WHERE ScheduleSetObjectId=?", false, "", pScheduleSetObjectId);
        }

        /// <summary>
        /// Fills a table with the name and ObjectId of the partition that has this id.
        /// </summary>
        public bool GetPartition(string pObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select Name, ObjectId FROM vw_Partition WHERE ObjectId=?", out pTable, false, pObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetPartition:" + result.ToString());
            }
            return result.Successful;
        }

        /// <summary>
        /// Fills a table with the name and ObjectId of the search space that has this id.
        /// </summary>
        public bool GetSearchSpace(string pObjectId, out DataTable pTable)
        {
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select Name, ObjectId FROM vw_SearchSpace WHERE ObjectId=?", out pTable, false, pObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetSearchSpace:" + result.ToString());
            }
            return result.Successful;
        }

        public bool GetDirectRoutingRulesBySearchSpace(string pSearchSpaceObjectId, out DataTable pTable)
        {
            // Type<>2 keeps every rule except those of Type 2, and the forwarded query drops Type
            // 1. Example: a rule of Type 1 appears only here, Type 2 only in the forwarded list,
            // and any other Type in both. Rows come back in RuleIndex order.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, ObjectId FROM vw_RoutingRule WHERE Type<>2 AND SearchSpaceObjectId=? ORDER BY RuleIndex", out pTable, false, pSearchSpaceObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetDirectRoutingRulesBySearchSpace:" + result.ToString());
            }
            return result.Successful; 
        }

        public bool GetForwardedRoutingRulesBySearchSpace(string pSearchSpaceObjectId, out DataTable pTable)
        {
            // Rows are sorted by RuleIndex, the same order the direct query uses.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, ObjectId FROM vw_RoutingRule WHERE Type<>1 AND SearchSpaceObjectId=? ORDER BY RuleIndex", out pTable, false, pSearchSpaceObjectId);
            if (!result.Successful)
            {
                Logger.Log("(error) in GetForwardedRoutingRulesBySearchSpace:" + result.ToString());
            }
            return result.Successful;
        }

        public bool GetCosesByName(string pCosName, out DataTable pTable)
        {
            // Class of service lookup with LIKE, so the caller supplies any % or _ wildcards; the
            // result is meant to supply pCosObjectId for AddUserTemplate.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, ObjectId FROM vw_COS WHERE fn_tolower(DisplayName) LIKE ?", out pTable, false, pCosName.ToLower());
            if (!result.Successful)
            {
                Logger.Log("(error) in GetCosesByName:" + result.ToString());
            }
            return result.Successful;
        }

        public bool GetMailstoresByName(string pMailstoreName, out DataTable pTable)
        {
            // Mailbox store lookup with LIKE on the lower-cased name; the ObjectId found can serve
            // as pMailstoreObjectId for AddUser or AddUserTemplate.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, ObjectId FROM vw_MailboxStoreMap WHERE fn_tolower(DisplayName) LIKE ?", out pTable, false , pMailstoreName.ToLower());
            if (!result.Successful)
            {
                Logger.Log("(error) in GetMailstoresByName:" + result.ToString());
            }
            return result.Successful;
        }

        public bool GetUsersByAlias(string pAlias, out DataTable pTable)
        {
            // LIKE on the lower-cased alias, so "jo%" returns every user whose alias starts with
            // jo, in any case.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select Alias, ObjectId FROM vw_Subscriber WHERE fn_tolower(Alias) LIKE ?", out pTable, false, pAlias.ToLower());
            if (!result.Successful)
            {
                Logger.Log("(error) in GetUsersByAlias:" + result.ToString());
            }
            return result.Successful;
        }

        public bool GetCallHandlerByName(string pCallHandlerDisplayName, out DataTable pTable)
        {
            // Searches vw_CallHandlerNonPrimary with LIKE, so its results can differ from
            // CallHandlerExists, which uses vw_CallHandler and an exact match.
            DbFetchResult result = GlobalItems.CurrentConnectionServer.DatabaseFunctions.FillDataTableBlocking("Select DisplayName, ObjectId FROM vw_CallHandlerNonPrimary WHERE fn_tolower(DisplayName) LIKE ?", out pTable, false, pCallHandlerDisplayName.ToLower());
            if (!result.Successful)
            {
                Logger.Log("(error) in GetCallHandlerByName:" + result.ToString());
            }
            return result.Successful; 
        }
    }
}
