/*
 * M2M counter kinds numbered alphabetically from 0; Error is the default.
 */
namespace BRIMERIO.PublicModels.Enums;

public enum M2MCounterType
{
    Error,
    Misuse,
    Operation,
    Status,
    Weardown
}
