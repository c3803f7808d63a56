using System;
using Xunit;

namespace PartitionManager.Tests
{
    /// <summary>
    /// A tenant set up as the program's tenants are: its partition, search space, schedule, switch
    /// and call handler template on the server, and its row in the settings database.
    /// </summary>
    internal sealed class TestTenant
    {
        public readonly string DisplayName = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string PartitionObjectId;
        public readonly string SearchSpaceObjectId;
        public readonly string ScheduleSetObjectId;
        public readonly string ScheduleObjectId;
        public readonly string MediaSwitchObjectId;
        public readonly string HandlerTemplateObjectId;
        public readonly string TenantObjectId;

        public TestTenant()
        {
            var lServer = GlobalItems.ServerDatabaseFunctions;
            Assert.True(lServer.AddPartition(DisplayName + " Partition", out PartitionObjectId));
            Assert.True(lServer.AddSearchSpace(DisplayName + " Search Space", out SearchSpaceObjectId, PartitionObjectId));
            Assert.True(lServer.AddSchedule(DisplayName + " Schedule", out ScheduleSetObjectId, out ScheduleObjectId));
            Assert.True(lServer.AddMediaSwitch(DisplayName + " Switch", out MediaSwitchObjectId));
            Assert.True(lServer.AddHandlerTemplate(DisplayName + " Handler Template", MediaSwitchObjectId, PartitionObjectId,
                SearchSpaceObjectId, "", ScheduleSetObjectId, out HandlerTemplateObjectId));
            Assert.True(TenantDatabaseFunctions.AddTenant(ProgramFixture.ServerName, DisplayName, DisplayName + ".example.com",
                PartitionObjectId, SearchSpaceObjectId, MediaSwitchObjectId, ScheduleSetObjectId, ScheduleObjectId, out TenantObjectId));
        }

        /// <summary>
        /// An extension no other test uses.
        /// </summary>
        public static string NewExtension()
        {
            return (Math.Abs(Guid.NewGuid().GetHashCode()) % 90000000 + 10000000).ToString();
        }
    }
}
