/*
 * M2M message types numbered from 0, so Error is the default.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum M2MMessageType
    {
        Error,
        Hint,
        Warning
    }
}
