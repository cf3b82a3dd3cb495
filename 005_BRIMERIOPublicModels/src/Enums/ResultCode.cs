/*
 * Result codes numbered from 0, so Unknown is the default.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum ResultCode
    {
        Unknown,
        Ok,
        Warning,
        Bad,
        Danger,
        Aborted,
        Overflow,
        Timeout
    }
}
