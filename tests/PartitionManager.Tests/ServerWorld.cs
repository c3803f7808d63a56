/*
 * Builds a full set of server objects for one fresh TestTenant and keeps their object ids and
 * extensions for tests to query. The constructor first reads existing rows (a class of service, a
 * mailstore, the weekdays schedule), then creates objects in dependency order: template before
 * user, user before list member and interviewer, call handler before the routing rule that targets
 * it, and the rule before its condition. Each call is wrapped in Assert.True, so the first failing
 * call stops construction there. Value reads single query results through whichever connection is
 * current when it is called.
 */
using System;
using System.Data;
using Calranex.Unity.Connection;
using Xunit;

namespace PartitionManager.Tests
{
    /// <summary>
    /// A tenant with one of every server object, made through ServerDatabaseFunctionsOdbc as the
    /// program makes them. Shared is made once for the tests that only read.
    /// </summary>
    internal sealed class ServerWorld
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so the constructor runs once, on first access,
        /// however many tests read Shared; if it throws, that exception is cached and rethrown to
        /// every later reader.
        /// </summary>
        public static readonly Lazy<ServerWorld> Shared = new Lazy<ServerWorld>(() => new ServerWorld());

        /// <summary>
        /// Field initializers run before the constructor body, so the tenant's partition, search
        /// space, switch and schedules already exist when the body uses them, and Name is valid
        /// there.
        /// </summary>
        public readonly TestTenant Tenant = new TestTenant();
        public readonly string CosObjectId;
        public readonly string MailstoreObjectId;
        public readonly string WeekdaysScheduleObjectId;
        public readonly string UserTemplateObjectId;
        public readonly string UserObjectId;
        /// <summary>
        /// Each extension is a random eight-digit number from NewExtension, so objects in different
        /// worlds do not share extensions.
        /// </summary>
        public readonly string UserExtension = TestTenant.NewExtension();
        public readonly string ListObjectId;
        public readonly string ListExtension = TestTenant.NewExtension();
        public readonly string CallHandlerObjectId;
        public readonly string CallHandlerExtension = TestTenant.NewExtension();
        public readonly string InterviewerObjectId;
        public readonly string InterviewerExtension = TestTenant.NewExtension();
        public readonly string DirectoryHandlerObjectId;
        public readonly string DirectoryHandlerExtension = TestTenant.NewExtension();
        public readonly string RoutingRuleObjectId;

        public ServerWorld()
        {
            var lServer = GlobalItems.ServerDatabaseFunctions;
            DataTable lTable;
            Assert.True(lServer.GetCosesByName("voice mail user cos", out lTable));
            // Only the first returned row is used; with no rows, Rows[0] throws and construction
            // fails.
            CosObjectId = lTable.Rows[0]["ObjectId"].ToString();
            Assert.True(lServer.GetMailstoresByName("%", out lTable));
            MailstoreObjectId = lTable.Rows[0]["ObjectId"].ToString();
            Assert.True(lServer.GetSchedulesByName("weekdays", out lTable));
            WeekdaysScheduleObjectId = lTable.Rows[0]["ObjectId"].ToString();
            Assert.True(lServer.CopyScheduleContent(WeekdaysScheduleObjectId, Tenant.ScheduleObjectId));

            // Names are built from the tenant's random display name, so each world's objects have
            // distinct names and aliases.
            Assert.True(lServer.AddUserTemplate(Name + " User Template", Name + "_Template", CosObjectId, Tenant.PartitionObjectId,
                Tenant.SearchSpaceObjectId, Tenant.MediaSwitchObjectId, Tenant.ScheduleSetObjectId, MailstoreObjectId, out UserTemplateObjectId));
            Assert.True(lServer.AddUser(UserTemplateObjectId, Name + " User", Name + "_User", UserExtension, "First", "Last",
                MailstoreObjectId, out UserObjectId));
            Assert.True(lServer.AddDistributionList(Tenant.PartitionObjectId, Name + " List", Name + "_List", ListExtension, out ListObjectId));
            // The list and user must both exist before the membership can be added, which is why
            // this follows AddUser and AddDistributionList.
            Assert.True(lServer.AddMemberToDistributionList(ListObjectId, UserObjectId));
            Assert.True(lServer.AddCallHandler(Tenant.HandlerTemplateObjectId, Name + " Handler", CallHandlerExtension, out CallHandlerObjectId));
            Assert.True(lServer.AddInterviewer(Name + " Interviewer", InterviewerExtension, Tenant.PartitionObjectId,
                out InterviewerObjectId, UserObjectId));
            Assert.True(lServer.AddDirectoryHandler(Name + " Directory", DirectoryHandlerExtension, Tenant.PartitionObjectId, true,
                out DirectoryHandlerObjectId));
            // The rule's target is the call handler created above, and the enum value is passed as
            // its int.
            Assert.True(lServer.AddRoutingRule(Name + " Rule", (int)CallActionType.CaGoto, "PHGreeting", CallHandlerObjectId,
                Tenant.SearchSpaceObjectId, 1, out RoutingRuleObjectId));
            // The condition attaches to the rule by the id AddRoutingRule just returned, so the
            // two calls must stay in this order.
            Assert.True(lServer.AddRoutingRuleCondition(RoutingRuleObjectId, "1234", 1, 2));
        }

        public string Name
        {
            get { return Tenant.DisplayName; }
        }

        public static ConnectionAdoNetDatabaseFunctions Helper
        {
            // Read on every access rather than cached, so it always follows the current connection
            // server.
            get { return GlobalItems.CurrentConnectionServer.DatabaseFunctions; }
        }

        /// <summary>
        /// The one value a query gives, read through the program's helper.
        /// </summary>
        public static string Value(string pQuery, params object[] pParams)
        {
            // Extra arguments pass straight through to the helper as query parameters.
            return Helper.GetSingleValueFromQuery(pQuery, true, "(none)", pParams);
        }
    }
}
