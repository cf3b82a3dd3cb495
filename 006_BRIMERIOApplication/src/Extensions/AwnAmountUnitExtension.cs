using AxoNet.AwnCore;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Extensions;

/// <summary>
/// Maps the network's amount units to quantity units; the reverse of ToAwnAmountUnit.
/// </summary>
public static class AwnAmountUnitExtension
{
    public static ItemUnit ToItemUnit(this AwnAmountUnit amountUnit)
    {
        // Undefined and unknown units become 0, which the public ItemUnit reads as Unknown.
        return amountUnit switch
        {
            AwnAmountUnit.Litres => ItemUnit.Litres,
            AwnAmountUnit.NormalLitres => ItemUnit.NormalLitres,
            AwnAmountUnit.Kilograms => ItemUnit.Kilograms,

            _ => default
        };
    }
}
