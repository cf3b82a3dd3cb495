/*
 * M2M result states numbered alphabetically from 0; Complete is the default.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum M2MResultType
    {
        Complete,
        Failed,
        Incomplete,
        Passed,
        Pending
    }
}
