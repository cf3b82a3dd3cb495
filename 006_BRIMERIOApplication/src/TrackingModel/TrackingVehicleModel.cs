using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Application.Extensions;

namespace BRIMERIO.Application.TrackingModel;

public partial class TrackingVehicleModel
{
    /// <summary>
    /// An order record carries the vehicle record of its vehicle.
    /// </summary>
    public void UpdateFromAwnOrder(IAwnOrder order) => UpdateFromAwnVehicle(order);

    /// <summary>
    /// Takes the values a device reports for the vehicle, through the properties, so a running
    /// tracker sees every change. Numbers the record carries as text are taken when they parse.
    /// </summary>
    public void UpdateFromAwnVehicle(IAwnVehicle vehicle)
    {
        LicensePlate = vehicle.LicensePlate;
        Vin = vehicle.IdentificationNumber;
        KbaNumber = vehicle.KbaNumber;
        Manufacturer = vehicle.Manufacturer;
        Model = vehicle.Model;
        Mileage = vehicle.Mileage;
        LastVisitDate = (DateTime)vehicle.LastVisit;
        MotorCode = vehicle.MotorCode;
        IgnitionSystem = vehicle.IgnitionSystem;
        GearCode = vehicle.GearCode;
        BrakingSystem = vehicle.BrakingSystem;
        Tyres = vehicle.Tyres;
        Symptoms = vehicle.Symptom;
        Category = vehicle.Category;
        EmissionKey = vehicle.KbaNumber1;
        TypeKey = vehicle.TypeKey;
        TecDocKey = vehicle.TecDocKey;
        CountryId = vehicle.CountryId;
        VerbalDescription = vehicle.VerballyTypeDescription;
        MotorIdentificationNumber = vehicle.MotorIdentificationNumber;
        GovernmentId = vehicle.GovernmentId;
        OemKey1 = vehicle.OemKey1;
        OemProvider1 = vehicle.OemProvider1;
        OemKey2 = vehicle.OemKey2;
        OemProvider2 = vehicle.OemProvider2;
        OemKey3 = vehicle.OemKey3;
        OemProvider3 = vehicle.OemProvider3;
        Location = vehicle.Location;
        Color = vehicle.Color;
        FleetNumber = vehicle.FleetNumber;
        DateOfFirstRegistration = (DateTime)vehicle.Registration;
        DateOfLastRegistration = (DateTime)vehicle.LastRegistration;
        DateOfDeRegistration = (DateTime)vehicle.DeRegistration;

        if (int.TryParse(vehicle.EngineVolume, out var volume)) Volume = volume;
        Power = vehicle.EnginePower;
        HasCatalyst = vehicle.IsCatalytic;
        HasTurboCharger = vehicle.IsTurbo;
        if (int.TryParse(vehicle.MaxRpm, out var maxRpm)) MaxRpm = maxRpm;
        if (int.TryParse(vehicle.Weight, out var weight)) Weight = weight;
        HasFourWheelDrive = vehicle.Is4x4;
        NoiseTestRpm = vehicle.NoiseTestRpm;
        NoiseLevel = vehicle.Noise;
        HasDieselEdc = vehicle.IsDieselEDC;
        if (int.TryParse(vehicle.PermissibleMaximumWeight, out var tpm)) MaxPermissibleWeight = tpm;
        if (int.TryParse(vehicle.TechnicalMaximumWeight, out var mpm)) TechnicalPermissibleWeight = mpm;
        if (int.TryParse(vehicle.MaximumTrailingLoad, out var trailingLoad)) TrailingLoad = trailingLoad;
        NumberOfExhaustTracts = vehicle.ExhaustTracts;
        YearOfConstruction = vehicle.Production;
        NumberOfAxles = vehicle.NumberOfAxles;
        IsRegistered = vehicle.IsRegistered;
        HasEmissionKey = vehicle.HasEmissionCode;
        NominalEngineSpeed = vehicle.NominalEngineSpeed;
        FirstYearOfProduction = vehicle.ProductionSince;
        LastYearOfProduction = vehicle.ProductionUntil;

        Fuel = vehicle.Fuel.ToFuel();
        ServiceBrake = vehicle.ServiceBrake.ToBrakeType();
        SecondaryBrake = vehicle.SecondaryBrake.ToBrakeType();
        ParkingBrake = vehicle.ParkingBrake.ToBrakeType();
        ParkingBrakeAxle = vehicle.ParkingBrakeAxle.ToAxle();
        ParkingBrakeControl = vehicle.ParkingBrakeControl.ToBrakeControl();
        WeightUnit = vehicle.WeightUnit.ToWeightUnit();
        VehicleUse = vehicle.Use.ToVehicleUse();
        Transmission = vehicle.Transmission.ToTransmission();
    }
}
