/*
 * Maps ItemUnit to AxoNet's AwnAmountUnit for litres, normal litres and kilograms; any other
 * ItemUnit value yields AwnAmountUnit.Undefined instead of an exception.
 */
using AxoNet.AwnCore;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Extensions;

public static class ItemUnitExtension
{
    public static AwnAmountUnit ToAwnAmountUnit(this ItemUnit itemUnit)
    {
        return itemUnit switch
        {
            ItemUnit.Litres => AwnAmountUnit.Litres,
            ItemUnit.NormalLitres => AwnAmountUnit.NormalLitres,
            ItemUnit.Kilograms => AwnAmountUnit.Kilograms,
            
            _ => AwnAmountUnit.Undefined 
        };
    }
}
