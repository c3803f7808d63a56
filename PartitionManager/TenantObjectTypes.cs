/*
 * Enumerates four object kinds: three handler types and distribution lists.
 */
namespace PartitionManager
{
    public enum TenantObjectTypes
    {
        CallHandler,
        InterviewHandler,
        NameLookupHandler,
        DistributionList
    };
}
