/*
 * Bases for M2M values, numbered from 0 in alphabetical order.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum M2MBasedOn
    {
        Cycles,
        Mass,
        Percent,
        Time,
        Volume
    }
}
