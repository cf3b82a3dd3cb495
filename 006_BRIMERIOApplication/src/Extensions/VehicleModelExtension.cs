using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.Extensions;

/// <summary>
/// Builds the network vehicle record from a vehicle, field for field the reverse of what the DMS
/// connector reads from a received vehicle.
/// </summary>
public static class VehicleModelExtension
{
    /// <summary>
    /// A vehicle message referenced by the licence plate; the caller completes the reference.
    /// </summary>
    public static IAwnSend ToAwnSend(this VehicleModel vehicle)
    {
        var awnVehicle = AwnFactory.CreateAwnVehicle();
        vehicle.CopyTo(awnVehicle);
        var sendObject = AwnFactory.CreateAwnSend(awnVehicle);
        sendObject.Reference.SetIdAndReference(AwnReferenceId.RefVehicleId, vehicle.LicensePlate);
        return sendObject;
    }

    internal static void CopyTo(this VehicleModel vehicle, IAwnVehicle awnVehicle)
    {
        awnVehicle.IdentificationNumber = vehicle.Vin;
        awnVehicle.LicensePlate = vehicle.LicensePlate;
        awnVehicle.KbaNumber = vehicle.KbaNumber;
        awnVehicle.Manufacturer = vehicle.Manufacturer;
        awnVehicle.Model = vehicle.Model;
        awnVehicle.Mileage = vehicle.Mileage;
        awnVehicle.LastVisit = new AwnDateTime(vehicle.LastVisitDate);
        awnVehicle.MotorCode = vehicle.MotorCode;
        awnVehicle.IgnitionSystem = vehicle.IgnitionSystem;
        awnVehicle.GearCode = vehicle.GearCode;
        awnVehicle.BrakingSystem = vehicle.BrakingSystem;
        awnVehicle.Tyres = vehicle.Tyres;
        awnVehicle.Symptom = vehicle.Symptoms;
        awnVehicle.Category = vehicle.Category;
        awnVehicle.KbaNumber1 = vehicle.EmissionKey;
        awnVehicle.TypeKey = vehicle.TypeKey;
        awnVehicle.TecDocKey = vehicle.TecDocKey;
        awnVehicle.CountryId = vehicle.CountryId;
        awnVehicle.VerballyTypeDescription = vehicle.VerbalDescription;
        awnVehicle.MotorIdentificationNumber = vehicle.MotorIdentificationNumber;
        awnVehicle.GovernmentId = vehicle.GovernmentId;
        awnVehicle.OemKey1 = vehicle.OemKey1;
        awnVehicle.OemProvider1 = vehicle.OemProvider1;
        awnVehicle.OemKey2 = vehicle.OemKey2;
        awnVehicle.OemProvider2 = vehicle.OemProvider2;
        awnVehicle.OemKey3 = vehicle.OemKey3;
        awnVehicle.OemProvider3 = vehicle.OemProvider3;
        awnVehicle.Location = vehicle.Location;
        awnVehicle.Color = vehicle.Color;
        awnVehicle.FleetNumber = vehicle.FleetNumber;
        awnVehicle.Registration = new AwnDateTime(vehicle.DateOfFirstRegistration);
        awnVehicle.LastRegistration = new AwnDateTime(vehicle.DateOfLastRegistration);
        awnVehicle.DeRegistration = new AwnDateTime(vehicle.DateOfDeRegistration);
        awnVehicle.EngineVolume = vehicle.Volume.ToString();
        awnVehicle.EnginePower = vehicle.Power;
        awnVehicle.IsCatalytic = vehicle.HasCatalyst;
        awnVehicle.IsTurbo = vehicle.HasTurboCharger;
        awnVehicle.MaxRpm = vehicle.MaxRpm.ToString();
        awnVehicle.Weight = vehicle.Weight.ToString();
        awnVehicle.Is4x4 = vehicle.HasFourWheelDrive;
        awnVehicle.NoiseTestRpm = vehicle.NoiseTestRpm;
        awnVehicle.Noise = vehicle.NoiseLevel;
        awnVehicle.IsDieselEDC = vehicle.HasDieselEdc;
        awnVehicle.PermissibleMaximumWeight = vehicle.MaxPermissibleWeight.ToString();
        awnVehicle.TechnicalMaximumWeight = vehicle.TechnicalPermissibleWeight.ToString();
        awnVehicle.MaximumTrailingLoad = vehicle.TrailingLoad.ToString();
        awnVehicle.ExhaustTracts = vehicle.NumberOfExhaustTracts;
        awnVehicle.Production = vehicle.YearOfConstruction;
        awnVehicle.NumberOfAxles = vehicle.NumberOfAxles;
        awnVehicle.IsRegistered = vehicle.IsRegistered;
        awnVehicle.HasEmissionCode = vehicle.HasEmissionKey;
        awnVehicle.NominalEngineSpeed = vehicle.NominalEngineSpeed;
        awnVehicle.ProductionSince = vehicle.FirstYearOfProduction;
        awnVehicle.ProductionUntil = vehicle.LastYearOfProduction;
        awnVehicle.Fuel = vehicle.Fuel.ToAwnFuel();
        awnVehicle.ServiceBrake = vehicle.ServiceBrake.ToAwnBrakeType();
        awnVehicle.SecondaryBrake = vehicle.SecondaryBrake.ToAwnBrakeType();
        awnVehicle.ParkingBrake = vehicle.ParkingBrake.ToAwnBrakeType();
        awnVehicle.ParkingBrakeAxle = vehicle.ParkingBrakeAxle.ToAwnAxle();
        awnVehicle.ParkingBrakeControl = vehicle.ParkingBrakeControl.ToAwnBrakeControl();
        awnVehicle.WeightUnit = vehicle.WeightUnit.ToAwnWeightUnit();
        awnVehicle.Use = vehicle.VehicleUse.ToAwnVehicleUse();
        awnVehicle.Transmission = vehicle.Transmission.ToAwnTransmission();
    }
}
