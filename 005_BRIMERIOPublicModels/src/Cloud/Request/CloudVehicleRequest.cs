using System.Collections.Generic;
using System;
using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Cloud.Request;

/// <summary>
/// Equality is generated for the record and compares every property, including those of
/// CloudBaseRequest. Results is compared by reference, so two requests holding equal but separate
/// result lists are not equal.
/// </summary>
public record CloudVehicleRequest : CloudBaseRequest
{

    /// <summary>
    /// Gets or sets the owner id token.
    /// </summary>
    /// <value>
    /// The owner id token.
    /// </value>
    public string OwnerId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the license plate.
    /// </summary>
    /// <value>
    /// The license plate.
    /// </value>
    public string LicensePlate { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the VIN.
    /// </summary>
    /// <value>
    /// The vin.
    /// </value>
    public string? Vin { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the KBA number.
    /// </summary>
    /// <value>
    /// The KBA number.
    /// </value>
    public string? KbaNumber { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the manufacturer.
    /// </summary>
    /// <value>
    /// The manufacturer.
    /// </value>
    public string? Manufacturer { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the model.
    /// </summary>
    /// <value>
    /// The model.
    /// </value>
    public string? Model { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the mileage.
    /// </summary>
    /// <value>
    /// The mileage.
    /// </value>
    public string? Mileage { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the last visit date.
    /// </summary>
    /// <value>
    /// The last visit date.
    /// </value>
    public DateTime LastVisitDate { get; set; }

    /// <summary>
    /// Gets or sets the volume.
    /// </summary>
    /// <value>
    /// The volume.
    /// </value>
    public int Volume { get; set; }

    /// <summary>
    /// Gets or sets the power.
    /// </summary>
    /// <value>
    /// The power.
    /// </value>
    public int Power { get; set; }

    /// <summary>
    /// Gets or sets the fuel.
    /// </summary>
    /// <value>
    /// The fuel.
    /// </value>
    public Fuel Fuel { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has catalyst.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance has catalyst; otherwise, <c>false</c>.
    /// </value>
    public bool HasCatalyst { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has turbo charger.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance has turbo charger; otherwise, <c>false</c>.
    /// </value>
    public bool HasTurboCharger { get; set; }

    /// <summary>
    /// Gets or sets the maximum RPM.
    /// </summary>
    /// <value>
    /// The maximum RPM.
    /// </value>
    public int MaxRpm { get; set; }

    /// <summary>
    /// Gets or sets the motor code.
    /// </summary>
    /// <value>
    /// The motor code.
    /// </value>
    public string? MotorCode { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the ignition system.
    /// </summary>
    /// <value>
    /// The ignition system.
    /// </value>
    public string? IgnitionSystem { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the gear code.
    /// </summary>
    /// <value>
    /// The gear code.
    /// </value>
    public string? GearCode { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the date of first registration.
    /// </summary>
    /// <value>
    /// The date of first registration.
    /// </value>
    public DateTime DateOfFirstRegistration { get; set; }

    /// <summary>
    /// Gets or sets the date of last registration.
    /// </summary>
    /// <value>
    /// The date of last registration.
    /// </value>
    public DateTime DateOfLastRegistration { get; set; }

    /// <summary>
    /// Gets or sets the first year of production.
    /// </summary>
    /// <value>
    /// The first year of production.
    /// </value>
    public int FirstYearOfProduction { get; set; }

    /// <summary>
    /// Gets or sets the last year of production.
    /// </summary>
    /// <value>
    /// The last year of production.
    /// </value>
    public int LastYearOfProduction { get; set; }

    /// <summary>
    /// Gets or sets the weight.
    /// </summary>
    /// <value>
    /// The weight.
    /// </value>
    public int Weight { get; set; }

    /// <summary>
    /// Gets or sets the braking system.
    /// </summary>
    /// <value>
    /// The braking system.
    /// </value>
    public string? BrakingSystem { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the service brake.
    /// </summary>
    /// <value>
    /// The service brake.
    /// </value>
    public BrakeType ServiceBrake { get; set; }

    /// <summary>
    /// Gets or sets the secondary brake.
    /// </summary>
    /// <value>
    /// The secondary brake.
    /// </value>
    public BrakeType SecondaryBrake { get; set; }

    /// <summary>
    /// Gets or sets the parking brake.
    /// </summary>
    /// <value>
    /// The parking brake.
    /// </value>
    public BrakeType ParkingBrake { get; set; }

    /// <summary>
    /// Gets or sets the parking brake control.
    /// </summary>
    /// <value>
    /// The parking brake control.
    /// </value>
    public BrakeControl ParkingBrakeControl { get; set; }

    /// <summary>
    /// Gets or sets the parking brake axle.
    /// </summary>
    /// <value>
    /// The parking brake axle.
    /// </value>
    public Axle ParkingBrakeAxle { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has a four wheel drive.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance has a four wheel drive; otherwise, <c>false</c>.
    /// </value>
    public bool HasFourWheelDrive { get; set; }

    /// <summary>
    /// Gets or sets the noise test RPM.
    /// </summary>
    /// <value>
    /// The noise test RPM.
    /// </value>
    public int NoiseTestRpm { get; set; }

    /// <summary>
    /// Gets or sets the noise level.
    /// </summary>
    /// <value>
    /// The noise level.
    /// </value>
    public int NoiseLevel { get; set; }

    /// <summary>
    /// Gets or sets the tyre.
    /// </summary>
    /// <value>
    /// The tyre.
    /// </value>
    public string? Tyres { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the symptoms.
    /// </summary>
    /// <value>
    /// The symptoms.
    /// </value>
    public string? Symptoms { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the category.
    /// </summary>
    /// <value>
    /// The category.
    /// </value>
    public string? Category { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the emission key.
    /// </summary>
    /// <value>
    /// The emission key.
    /// </value>
    public string? EmissionKey { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the type key. It is used for customers of TecRMI.
    /// </summary>
    /// <value>
    /// The type key.
    /// </value>
    public string? TypeKey { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the TecDoc key.
    /// </summary>
    /// <value>
    /// The tec doc key.
    /// </value>
    public string? TecDocKey { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the country identifier.
    /// </summary>
    /// <value>
    /// The country identifier.
    /// </value>
    public string CountryId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the verbal description.
    /// </summary>
    /// <value>
    /// The verbal description.
    /// </value>
    public string? VerbalDescription { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets a value indicating whether this instance has a diesel edc.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance has a diesel edc; otherwise, <c>false</c>.
    /// </value>
    public bool HasDieselEdc { get; set; }

    /// <summary>
    /// Gets or sets the maximum permissible weight.
    /// </summary>
    /// <value>
    /// The maximum permissible weight.
    /// </value>
    public int MaxPermissibleWeight { get; set; }

    /// <summary>
    /// Gets or sets the technical permissible weight.
    /// </summary>
    /// <value>
    /// The technical permissible weight.
    /// </value>
    public int TechnicalPermissibleWeight { get; set; }

    /// <summary>
    /// Gets or sets the trailing load.
    /// </summary>
    /// <value>
    /// The trailing load.
    /// </value>
    public int TrailingLoad { get; set; }

    /// <summary>
    /// Gets or sets the type of the weight unit.
    /// </summary>
    /// <value>
    /// The type of the weight unit.
    /// </value>
    public WeightUnit WeightUnit { get; set; }

    /// <summary>
    /// Gets or sets the number of exhaust tracts.
    /// </summary>
    /// <value>
    /// The number of exhaust tracts.
    /// </value>
    public int NumberOfExhaustTracts { get; set; }

    /// <summary>
    /// Gets or sets the type of the vehicle use.
    /// </summary>
    /// <value>
    /// The type of the vehicle use.
    /// </value>
    public VehicleUse VehicleUse { get; set; }

    /// <summary>
    /// Gets or sets the motor identification number.
    /// </summary>
    /// <value>
    /// The motor identification number.
    /// </value>
    public string? MotorIdentificationNumber { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the year of construction.
    /// </summary>
    /// <value>
    /// The year of construction.
    /// </value>
    public int YearOfConstruction { get; set; }

    /// <summary>
    /// Gets or sets the number of axles.
    /// </summary>
    /// <value>
    /// The number of axles.
    /// </value>
    public int NumberOfAxles { get; set; }

    /// <summary>
    /// Gets or sets the type of the transmission.
    /// </summary>
    /// <value>
    /// The type of the transmission.
    /// </value>
    public Transmission Transmission { get; set; }

    /// <summary>
    /// Gets or sets the government identifier.
    /// </summary>
    /// <value>
    /// The government identifier.
    /// </value>
    public string? GovernmentId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the oem key1.
    /// </summary>
    /// <value>
    /// The oem key1.
    /// </value>
    public string? OemKey1 { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the oem provider1.
    /// </summary>
    /// <value>
    /// The oem provider1.
    /// </value>
    public string? OemProvider1 { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the oem key2.
    /// </summary>
    /// <value>
    /// The oem key2.
    /// </value>
    public string? OemKey2 { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the oem provider2.
    /// </summary>
    /// <value>
    /// The oem provider2.
    /// </value>
    public string? OemProvider2 { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the oem key3.
    /// </summary>
    /// <value>
    /// The oem key3.
    /// </value>
    public string? OemKey3 { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the oem provider3.
    /// </summary>
    /// <value>
    /// The oem provider3.
    /// </value>
    public string? OemProvider3 { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the location.
    /// </summary>
    /// <value>
    /// The location.
    /// </value>
    public string? Location { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the color.
    /// </summary>
    /// <value>
    /// The color.
    /// </value>
    public string? Color { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the fleet number.
    /// </summary>
    /// <value>
    /// The fleet number.
    /// </value>
    public string? FleetNumber { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the date of deregistration.
    /// </summary>
    /// <value>
    /// The date of deregistration.
    /// </value>
    public DateTime DateOfDeRegistration { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is registered.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is registered; otherwise, <c>false</c>.
    /// </value>
    public bool IsRegistered { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has emission key.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance has emission key; otherwise, <c>false</c>.
    /// </value>
    public bool HasEmissionKey { get; set; }

    /// <summary>
    /// Gets or sets the nominal engine speed.
    /// </summary>
    /// <value>
    /// The nominal engine speed.
    /// </value>
    public int NominalEngineSpeed { get; set; }

    /// <summary>
    /// Gets or sets the results.
    /// </summary>
    /// <value>
    /// The results.
    /// </value>
    public IEnumerable<CloudResultRequest>? Results { get; set; } = new List<CloudResultRequest>();
}
