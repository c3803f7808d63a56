/*
 * Calls the server object methods directly and checks their effects with SQL read back through
 * ServerWorld.Value, which takes a query with ? placeholders bound in order and returns one value
 * as a string. Most tests read one shared ServerWorld of linked objects. J10 changes actions on
 * that shared world. J11 builds its own world so its removals leave the shared objects in place.
 * Several queries join columns with || to check many fields in one comparison.
 */
using System.Data;
using System.Linq;
using Calranex.Unity.Connection;
using Xunit;

namespace PartitionManager.Tests
{
    [Collection("Program")]
    public class ServerObjectTests
    {
        /// <summary>
        /// The same database functions object the program holds globally, so these tests act on the
        /// logged-in server.
        /// </summary>
        private static readonly ServerDatabaseFunctionsOdbc Server = GlobalItems.ServerDatabaseFunctions;

        /// <summary>
        /// Returns one column's values in row order, as text; Assert.Equal on the result therefore
        /// also checks the order and the count of rows.
        /// </summary>
        private static string[] Column(DataTable pTable, string pColumn)
        {
            return pTable.Rows.Cast<DataRow>().Select(r => r[pColumn].ToString()).ToArray();
        }

        [Fact]
        public void J9_AddCreatesEachObjectWithItsLinks()
        {
            // The shared world: every Add test reads the objects it made instead of adding its
            // own.
            var lWorld = ServerWorld.Shared.Value;
            var lTenant = lWorld.Tenant;
            // A count of 1 means the search space holds the tenant's partition exactly once.
            Assert.Equal("1", ServerWorld.Value("SELECT COUNT(*) FROM vw_SearchSpaceMember WHERE SearchSpaceObjectId=? AND PartitionObjectId=?",
                lTenant.SearchSpaceObjectId, lTenant.PartitionObjectId));
            // Reading back through the schedule set proves the set points at the tenant's
            // schedule.
            Assert.Equal(lTenant.ScheduleObjectId, Server.GetScheduleFromScheduleSet(lTenant.ScheduleSetObjectId));
            // The copied schedule has the source's detail rows.
            Assert.Equal("480-1020-1-0", ServerWorld.Value("SELECT StartTime||'-'||EndTime||'-'||IsActiveMonday||'-'||IsActiveSunday FROM vw_ScheduleDetail WHERE ScheduleObjectId=?",
                lTenant.ScheduleObjectId));
            // The user template's call handler template takes the schedule set.
            Assert.Equal(lTenant.ScheduleSetObjectId, ServerWorld.Value("SELECT h.ScheduleSetObjectId FROM vw_Handler h, vw_SubscriberTemplate t WHERE h.ObjectId=t.CallHandlerObjectId AND t.ObjectId=?",
                lWorld.UserTemplateObjectId));
            // The user is made from its template, with its primary call handler and its extension in the partition.
            Assert.Equal(lTenant.PartitionObjectId + " " + lWorld.UserExtension, ServerWorld.Value("SELECT PartitionObjectId||' '||DTMFAccessID FROM vw_Subscriber WHERE ObjectId=?", lWorld.UserObjectId));
            // The user's call handler must be marked primary, stored as 1.
            Assert.Equal("1", ServerWorld.Value("SELECT h.IsPrimary FROM vw_CallHandler h, vw_Subscriber u WHERE h.ObjectId=u.CallHandlerObjectId AND u.ObjectId=?", lWorld.UserObjectId));
            // The list's member read back is the user, so the user was added to it.
            Assert.Equal(lWorld.UserObjectId, ServerWorld.Value("SELECT MemberGlobalUserObjectId FROM vw_DistributionListMember WHERE DistributionListObjectId=?", lWorld.ListObjectId));
            // A call handler takes its partition from its template.
            Assert.Equal(lTenant.PartitionObjectId, ServerWorld.Value("SELECT PartitionObjectId FROM vw_CallHandler WHERE ObjectId=?", lWorld.CallHandlerObjectId));
            // The interviewer's recipient is the world's user.
            Assert.Equal(lWorld.UserObjectId, ServerWorld.Value("SELECT Recipient_SubscriberObjectId FROM vw_InterviewHandler WHERE ObjectId=?", lWorld.InterviewerObjectId));
            Assert.Equal("1", ServerWorld.Value("SELECT VoiceEnabled FROM vw_DirectoryHandler WHERE ObjectId=?", lWorld.DirectoryHandlerObjectId));
            // Operand, operator and parameter joined by spaces: operand 1234, operator 1,
            // parameter 2.
            Assert.Equal("1234 1 2", ServerWorld.Value("SELECT OperandValue||' '||Operator||' '||Parameter FROM vw_RoutingRuleCondition WHERE RoutingRuleObjectId=?", lWorld.RoutingRuleObjectId));
        }

        [Fact]
        public void J9_AddInterviewerWithoutARecipientSendsNothing()
        {
            var lTenant = ServerWorld.Shared.Value.Tenant;
            string lInterviewerObjectId;
            // An empty recipient id makes AddInterviewer return false; the name carries the
            // tenant's display name so it cannot match an object from another test.
            Assert.False(Server.AddInterviewer(lTenant.DisplayName + " No Recipient", "", lTenant.PartitionObjectId, out lInterviewerObjectId));
            // On failure the out id is empty, not null.
            Assert.Equal("", lInterviewerObjectId);
            // The refused add leaves no interviewer of that name behind.
            Assert.False(Server.InterviewerExists(lTenant.DisplayName + " No Recipient"));
        }

        [Fact]
        public void J9_AddCallHandlerFromAMissingTemplateFails()
        {
            string lHandlerObjectId;
            // A template id that exists nowhere makes the add fail and the out id come back empty.
            Assert.False(Server.AddCallHandler("no-such-template", "Orphan", "", out lHandlerObjectId));
            Assert.Equal("", lHandlerObjectId);
        }

        [Fact]
        public void J10_ChangedActionsReadBack()
        {
            var lWorld = ServerWorld.Shared.Value;
            // Read before the updates because the last after-message update targets this handler.
            var lTemplateHandler = ServerWorld.Value("SELECT CallHandlerObjectId FROM vw_SubscriberTemplate WHERE ObjectId=?", lWorld.UserTemplateObjectId);
            // False selects a user, true at the next line a user template, as the reads from
            // vw_Subscriber and vw_SubscriberTemplate below show.
            Assert.True(Server.UpdateUserExitAction(false, lWorld.UserObjectId, 2, "AD", lWorld.DirectoryHandlerObjectId));
            Assert.True(Server.UpdateUserExitAction(true, lWorld.UserTemplateObjectId, 1, "", ""));
            // The first argument picks the kind: 0 a call handler, 1 a handler template, 2 the
            // user template's own handler, matching the reads from vw_CallHandler,
            // vw_CallHandlerTemplate and vw_Handler.
            Assert.True(Server.UpdateCallHandlerAfterMessageAction(0, lWorld.CallHandlerObjectId, 2, "PHTransfer", lWorld.CallHandlerObjectId));
            Assert.True(Server.UpdateCallHandlerAfterMessageAction(1, lWorld.Tenant.HandlerTemplateObjectId, 8, "", ""));
            Assert.True(Server.UpdateCallHandlerAfterMessageAction(2, lTemplateHandler, 6, "", ""));
            // Key 1 is set to action 2 toward the interviewer, and the final true is read back as
            // Locked = 1.
            Assert.True(Server.UpdateMenuEntry(lWorld.CallHandlerObjectId, "1", 2, "PHInterview", lWorld.InterviewerObjectId, true));

            // Action, conversation and target joined: 2, AD, then the directory handler's id.
            Assert.Equal("2 AD " + lWorld.DirectoryHandlerObjectId, ServerWorld.Value("SELECT Exit_Action||' '||Exit_TargetConversation||' '||Exit_TargetHandlerObjectId FROM vw_Subscriber WHERE ObjectId=?", lWorld.UserObjectId));
            Assert.Equal("1", ServerWorld.Value("SELECT Exit_Action FROM vw_SubscriberTemplate WHERE ObjectId=?", lWorld.UserTemplateObjectId));
            Assert.Equal("2 PHTransfer", ServerWorld.Value("SELECT AfterMessage_Action||' '||AfterMessage_TargetConversation FROM vw_CallHandler WHERE ObjectId=?", lWorld.CallHandlerObjectId));
            Assert.Equal("8", ServerWorld.Value("SELECT AfterMessage_Action FROM vw_CallHandlerTemplate WHERE ObjectId=?", lWorld.Tenant.HandlerTemplateObjectId));
            // Action 6 set with kind 2 lands on the handler row found at the start.
            Assert.Equal("6", ServerWorld.Value("SELECT AfterMessage_Action FROM vw_Handler WHERE ObjectId=?", lTemplateHandler));
            Assert.Equal("2 PHInterview 1", ServerWorld.Value("SELECT Action||' '||TargetConversation||' '||Locked FROM vw_MenuEntry WHERE CallHandlerObjectId=? AND TouchtoneKey='1'", lWorld.CallHandlerObjectId));
        }

        [Fact]
        public void J11_RemovedObjectsAreGone()
        {
            // A world of its own, so removing it leaves the shared world for the other tests.
            var lWorld = new ServerWorld();
            var lTenant = lWorld.Tenant;
            // Removes from the rule and handlers down to the partition last, and each removal must
            // report true.
            Assert.True(Server.RemoveRoutingRule(lWorld.RoutingRuleObjectId));
            Assert.True(Server.RemoveDirectoryHandler(lWorld.DirectoryHandlerObjectId));
            Assert.True(Server.RemoveInterviewer(lWorld.InterviewerObjectId));
            Assert.True(Server.RemoveCallHandler(lWorld.CallHandlerObjectId));
            Assert.True(Server.RemoveDistributionList(lWorld.ListObjectId));
            Assert.True(Server.RemoveUser(lWorld.UserObjectId, ""));
            Assert.True(Server.RemoveUserTemplate(lWorld.UserTemplateObjectId));
            Assert.True(Server.RemoveHandlerTemplate(lTenant.HandlerTemplateObjectId));
            Assert.True(Server.RemoveMediaSwitch(lTenant.MediaSwitchObjectId));
            Assert.True(Server.RemoveSchedule(lTenant.ScheduleObjectId));
            Assert.True(Server.RemoveScheduleSet(lTenant.ScheduleSetObjectId));
            Assert.True(Server.RemoveSearchSpace(lTenant.SearchSpaceObjectId));
            Assert.True(Server.RemovePartition(lTenant.PartitionObjectId));

            // The names follow the world's pattern: the world's name plus a suffix such as " Rule"
            // or "_List".
            var lName = lWorld.Name;
            Assert.False(Server.RoutingRuleExists(lName + " Rule") || Server.DirectoryHandlerExists(lName + " Directory") ||
                Server.InterviewerExists(lName + " Interviewer") || Server.CallHandlerExists(lName + " Handler") ||
                Server.DistributionListExists(lName + "_List") || Server.UserExists(lName + "_User") ||
                Server.UserTemplateExists(lName + "_Template") || Server.HandlerTemplateExists(lName + " Handler Template") ||
                Server.SwitchExists(lName + " Switch") || Server.ScheduleExists(lName + " Schedule") ||
                Server.SearchSpaceExists(lName + " Search Space") || Server.PartitionExists(lName + " Partition"));
            // The user's primary call handler and every extension went with their owners.
            Assert.False(Server.CallHandlerExists(lName + " User"));
            // No extension remains in the removed partition, including those of the user and the
            // list.
            Assert.Equal("0", ServerWorld.Value("SELECT COUNT(*) FROM vw_DtmfAccessId WHERE PartitionObjectId=?", lTenant.PartitionObjectId));
        }

        [Fact]
        public void J12_ExistsChecksIgnoreCaseAndFindOnlyWhatIsThere()
        {
            // Upper-casing the name and the suffixes tests that every Exists check matches without
            // regard to case.
            var lName = ServerWorld.Shared.Value.Name.ToUpper();
            Assert.True(Server.CallHandlerExists(lName + " HANDLER"));
            Assert.True(Server.ScheduleExists(lName + " SCHEDULE"));
            Assert.True(Server.UserTemplateExists(lName + "_TEMPLATE"));
            Assert.True(Server.HandlerTemplateExists(lName + " HANDLER TEMPLATE"));
            Assert.True(Server.InterviewerExists(lName + " INTERVIEWER"));
            Assert.True(Server.DirectoryHandlerExists(lName + " DIRECTORY"));
            Assert.True(Server.PartitionExists(lName + " PARTITION"));
            Assert.True(Server.SearchSpaceExists(lName + " SEARCH SPACE"));
            Assert.True(Server.DistributionListExists(lName + "_LIST"));
            Assert.True(Server.UserExists(lName + "_USER"));
            Assert.True(Server.SwitchExists(lName + " SWITCH"));
            Assert.True(Server.RoutingRuleExists(lName + " RULE"));
            // The " NONE" suffix names nothing, so each check must be false.
            Assert.False(Server.CallHandlerExists(lName + " NONE") || Server.UserExists(lName + " NONE") || Server.PartitionExists(lName + " NONE"));
        }

        [Fact]
        public void J13_ListsAndLookupsAnswerFromTheServersRows()
        {
            var lWorld = ServerWorld.Shared.Value;
            var lTenant = lWorld.Tenant;
            var lName = lWorld.Name;
            var lPartition = lTenant.PartitionObjectId;
            DataTable lTable;

            // The partition leads back to the templates made in it, and the user template to its
            // mailstore.
            Assert.Equal(lWorld.UserTemplateObjectId, Server.GetUserTemplateFromPartition(lPartition));
            Assert.Equal(lTenant.HandlerTemplateObjectId, Server.GetCallHandlerTemplateFromPartition(lPartition));
            Assert.Equal(lWorld.MailstoreObjectId, Server.GetMailstoreFromTemplate(lWorld.UserTemplateObjectId));
            Assert.True(Server.GetUsersByPartition(lPartition, out lTable));
            // One row, its fields joined by spaces; the alias is lower-case. For a world named T1
            // it reads "t1_user First Last T1 User" and the user's extension.
            Assert.Equal(new[] { (lName + "_User").ToLower() + " First Last " + lName + " User " + lWorld.UserExtension },
                lTable.Rows.Cast<DataRow>().Select(r => string.Join(" ", r["Alias"], r["FirstName"], r["LastName"], r["DisplayName"], r["DTMFAccessID"])));
            // Users' primary call handlers are not listed as call handlers.
            Assert.True(Server.GetCallHandlersByPartition(lPartition, out lTable));
            // A single id: the user's primary handler is in the same partition but not listed.
            Assert.Equal(new[] { lWorld.CallHandlerObjectId }, Column(lTable, "ObjectId"));
            Assert.True(Server.GetUserTemplatesByPartition(lPartition, out lTable));
            Assert.Equal(new[] { (lName + "_Template").ToLower() }, Column(lTable, "Alias"));
            Assert.True(Server.GetHandlerTemplatesByPartition(lPartition, out lTable));
            Assert.Equal(new[] { lTenant.HandlerTemplateObjectId }, Column(lTable, "ObjectId"));
            Assert.True(Server.GetInterviewersByPartition(lPartition, out lTable));
            // Interviewers and lists are told apart by their extensions.
            Assert.Equal(new[] { lWorld.InterviewerExtension }, Column(lTable, "DTMFAccessID"));
            Assert.True(Server.GetDirectoryHandlersByPartition(lPartition, out lTable));
            Assert.Equal(new[] { lWorld.DirectoryHandlerObjectId }, Column(lTable, "ObjectId"));
            Assert.True(Server.GetDistributionListsByPartition(lPartition, out lTable));
            Assert.Equal(new[] { lWorld.ListExtension }, Column(lTable, "DTMFAccessID"));
            Assert.True(Server.GetSwitch(lTenant.MediaSwitchObjectId, out lTable));
            Assert.Equal(new[] { lName + " Switch" }, Column(lTable, "DisplayName"));
            Assert.True(Server.GetSchedule(lTenant.ScheduleObjectId, out lTable));
            Assert.Equal(new[] { lName + " Schedule" }, Column(lTable, "DisplayName"));
            Assert.True(Server.GetPartition(lPartition, out lTable));
            Assert.Equal(new[] { lName + " Partition" }, Column(lTable, "Name"));
            Assert.True(Server.GetSearchSpace(lTenant.SearchSpaceObjectId, out lTable));
            Assert.Equal(new[] { lName + " Search Space" }, Column(lTable, "Name"));
            // The rule is of type 1: direct, not forwarded.
            Assert.True(Server.GetDirectRoutingRulesBySearchSpace(lTenant.SearchSpaceObjectId, out lTable));
            Assert.Equal(new[] { lWorld.RoutingRuleObjectId }, Column(lTable, "ObjectId"));
            // The search space holds no forwarded rules, so the table comes back empty yet the
            // call still returns true.
            Assert.True(Server.GetForwardedRoutingRulesBySearchSpace(lTenant.SearchSpaceObjectId, out lTable));
            Assert.Empty(lTable.Rows);
            // "%" matches every name, so only membership is checked; other classes of service may
            // be listed too.
            Assert.True(Server.GetCosesByName("%", out lTable));
            Assert.Contains(lWorld.CosObjectId, Column(lTable, "ObjectId"));
            Assert.True(Server.GetMailstoresByName("MAILBOX STORE 1", out lTable));
            Assert.Equal(new[] { lWorld.MailstoreObjectId }, Column(lTable, "ObjectId"));
            // An upper-case prefix with % still finds the lower-case alias.
            Assert.True(Server.GetUsersByAlias(lName.ToUpper() + "_U%", out lTable));
            Assert.Equal(new[] { lWorld.UserObjectId }, Column(lTable, "ObjectId"));
            // Name lookups ignore case: upper-case " HANDLER" here and lower-case " schedule"
            // below both match.
            Assert.True(Server.GetCallHandlerByName(lName + " HANDLER", out lTable));
            Assert.Equal(new[] { lWorld.CallHandlerObjectId }, Column(lTable, "ObjectId"));
            Assert.True(Server.GetSchedulesByName(lName + " schedule", out lTable));
            Assert.Equal(new[] { lTenant.ScheduleObjectId }, Column(lTable, "ObjectId"));
        }
    }
}
