/*
 * M2M categories numbered alphabetically from 0, so Bike is the default.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum M2MCategory
    {
        Bike,
        Combined,
        HeavyDuty,
        LightDuty,
        Quad,
        Tractor,
        Trike,
        Urban
    }
}
