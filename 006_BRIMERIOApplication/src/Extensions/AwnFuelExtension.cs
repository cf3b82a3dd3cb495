/*
 * Translates the external AwnFuel enum into the internal Fuel enum with one switch arm per source
 * value and a discard arm as the fallback.
 */
using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class AwnFuelExtension
{
    /// <summary>
    /// Most arms pair members with identical names, but several rename: TireOrTrack becomes Track,
    /// ExternalElectric becomes ExternalElectrical, FullHybrid becomes Hybrid, Natural_Gas becomes
    /// NaturalGas, OilOrBio becomes OilBio, SolarPower becomes Solar, BiPropFuel becomes MixedFuel
    /// and SpaceCraft becomes Spacecraft, so searching by the same name on both sides misses these
    /// pairs.
    /// </summary>
    public static Fuel ToFuel(this AwnFuel fuel)
    {
        // NoFuelBuilt and any value without an arm both yield Fuel.None, so a None result cannot
        // tell them apart, while Unknown and Other keep their own targets instead of folding into
        // None.
        return fuel switch
        {
            AwnFuel.NoFuelBuilt => Fuel.None,
            AwnFuel.GasSpark => Fuel.GasSpark,
            AwnFuel.Diesel => Fuel.Diesel,
            AwnFuel.TireOrTrack => Fuel.Track,
            AwnFuel.ExternalElectric => Fuel.ExternalElectrical,
            AwnFuel.Gas => Fuel.Gas,
            AwnFuel.FullHybrid => Fuel.Hybrid,
            AwnFuel.InternalCombustionElectric => Fuel.InternalCombustionElectric,
            AwnFuel.HumanPower => Fuel.HumanPower,
            AwnFuel.ChargeCapacitor => Fuel.ChargeCapacitor,
            AwnFuel.Flywheel => Fuel.Flywheel,
            AwnFuel.Hydraulic => Fuel.Hydraulic,
            AwnFuel.Natural_Gas => Fuel.NaturalGas,
            AwnFuel.OilOrBio => Fuel.OilBio,
            AwnFuel.SolarPower => Fuel.Solar,
            AwnFuel.Steam => Fuel.Steam,
            AwnFuel.Animal => Fuel.Animal,
            AwnFuel.Wind => Fuel.Wind,
            AwnFuel.BiPropFuel => Fuel.MixedFuel,
            AwnFuel.CNG => Fuel.CNG,
            AwnFuel.Electric => Fuel.Electric,
            AwnFuel.FuelCell => Fuel.FuelCell,
            AwnFuel.Hydrogen => Fuel.Hydrogen,
            AwnFuel.FuelOil => Fuel.FuelOil,
            AwnFuel.Lpg => Fuel.Lpg,
            AwnFuel.E85 => Fuel.E85,
            AwnFuel.Biodiesel => Fuel.Biodiesel,
            AwnFuel.VegetableOil => Fuel.VegetableOil,
            AwnFuel.SpaceCraft => Fuel.Spacecraft,
            AwnFuel.ExternalShaft => Fuel.ExternalShaft,
            AwnFuel.Dsel => Fuel.Dsel,
            AwnFuel.Methanol => Fuel.Methanol,
            AwnFuel.Ethanol => Fuel.Ethanol,
            AwnFuel.Propane => Fuel.Propane,
            AwnFuel.Kerosene => Fuel.Kerosene,
            AwnFuel.JetFuel => Fuel.JetFuel,
            AwnFuel.Nuclear => Fuel.Nuclear,
            AwnFuel.Battery => Fuel.Battery,
            AwnFuel.Gasoline => Fuel.Gasoline,
            AwnFuel.PlugInHybrid => Fuel.PlugInHybrid,
            AwnFuel.Multiple => Fuel.Multiple,
            AwnFuel.Alcohol => Fuel.Alcohol,
            AwnFuel.Unknown => Fuel.Unknown,
            AwnFuel.Other => Fuel.Other,
            _ => Fuel.None
        };
    }
}
