/*
 * Translates the application's Fuel enum into AxoNet's AwnFuel, one switch arm per fuel. Most arms
 * pair members with matching names, apart from letter case. A few pair differently named members:
 * Blank becomes GearOil, Vps becomes VehiclePetrol and Lkw becomes LKWDiesel.
 */
using AxoNet.AwnCore;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Extensions;

public static class FuelExtension
{
    public static AwnFuel ToAwnFuel(this Fuel fuel)
    {
        // Fuel.Undefined has its own arm, and the discard arm also yields AwnFuel.Undefined. After
        // conversion, therefore, an unlisted Fuel value cannot be told apart from Fuel.Undefined.
        // A Fuel member without an arm here silently becomes Undefined rather than raising an
        // error.
        return fuel switch
        {
            Fuel.Undefined => AwnFuel.Undefined,
            Fuel.AdBlue => AwnFuel.AdBlue,
            Fuel.BioDiesel => AwnFuel.BioDiesel,
            Fuel.Vps => AwnFuel.VehiclePetrol,
            Fuel.Lkw => AwnFuel.LKWDiesel,
            Fuel.Lpg => AwnFuel.Lpg,
            Fuel.Fk => AwnFuel.FK,
            Fuel.Glp => AwnFuel.GLP,
            Fuel.EDieselMB => AwnFuel.EDieselMB,
            Fuel.Blank => AwnFuel.GearOil,
            Fuel.Hydra => AwnFuel.Hydra,
            Fuel.Hxo => AwnFuel.HXO,
            Fuel.HandelsDiesel => AwnFuel.HandelsDiesel,
            Fuel.HeatingOil => AwnFuel.HeatingOil,
            Fuel.Ie5 => AwnFuel.IE5,
            Fuel.Ie10 => AwnFuel.IE10,
            Fuel.Ie95 => AwnFuel.IE95,
            Fuel.EDieselV => AwnFuel.EDieselV,
            Fuel.IeOCty => AwnFuel.IEOCty,
            Fuel.JetFuel => AwnFuel.JetFuel,
            Fuel.JetDieselStandard => AwnFuel.JetDieselStandard,
            Fuel.LowOil => AwnFuel.LowOil,
            Fuel.MotorCarb => AwnFuel.MotorCarb,
            Fuel.AeroDiesel => AwnFuel.AeroDiesel,
            Fuel.NoWaxDiesel => AwnFuel.NoWaxDiesel,
            Fuel.AdditiveRed => AwnFuel.AdditiveRed,
            Fuel.AvGas100 => AwnFuel.AvGas100,
            Fuel.ParafinOil => AwnFuel.ParafinOil,
            Fuel.PremiumCarb => AwnFuel.PremiumCarb,
            Fuel.P98 => AwnFuel.P98,
            Fuel.Se98 => AwnFuel.SE98,
            Fuel.PuOil => AwnFuel.PUOil,
            Fuel.M95e10 => AwnFuel.M95E10,
            Fuel.M95E5 => AwnFuel.M95E5,
            Fuel.SelectCarb95 => AwnFuel.SelectCarb95,
            Fuel.Se95 => AwnFuel.SE95,
            Fuel.InternalAirDie => AwnFuel.InternalAirDie,
            Fuel.SuperCarb => AwnFuel.SuperCarb,
            Fuel.SpaltOil => AwnFuel.SpaltOil,
            Fuel.TestFuel => AwnFuel.TestFuel,
            Fuel.NormalCarb => AwnFuel.NormalCarb,
            Fuel.Additive => AwnFuel.Additive,
            Fuel.UltraDiesel => AwnFuel.UltraDiesel,
            Fuel.Benzin => AwnFuel.Benzin,
            
            _ => AwnFuel.Undefined
        };
    }
}
