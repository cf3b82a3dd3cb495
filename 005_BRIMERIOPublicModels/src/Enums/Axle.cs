namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// Members take implicit values from zero upward, so Undefined is the default of an unset
    /// field.
    /// </summary>
    public enum Axle
    {
        Undefined,
        Front,
        Rear
    }
}
