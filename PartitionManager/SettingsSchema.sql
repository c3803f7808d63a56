-- The settings database: one row for each tenant this program has made on a Connection server.
-- ID is the AutoNumber key; text compares without regard to case.
CREATE TABLE Tenants (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectionServerName TEXT COLLATE NOCASE,
    ObjectId TEXT COLLATE NOCASE,
    DisplayName TEXT COLLATE NOCASE,
    DomainName TEXT COLLATE NOCASE,
    MediaSwitchObjectId TEXT COLLATE NOCASE,
    PartitionObjectId TEXT COLLATE NOCASE,
    SearchSpaceObjectId TEXT COLLATE NOCASE,
    ScheduleSetObjectId TEXT COLLATE NOCASE,
    ScheduleObjectId TEXT COLLATE NOCASE
);
