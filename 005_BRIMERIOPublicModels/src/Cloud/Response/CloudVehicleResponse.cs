/*
 * Carries one vehicle's data as a cloud response record, extending CloudBaseResponse with fields
 * for identification, registration, engine, brakes, weights and emissions, plus a collection of
 * results. Every property has a public setter and a default value. Any subset can therefore be
 * filled, and the rest stays as an empty string, zero, false, an Unknown enum member or a default
 * date.
 */
using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Cloud.Response;

/// <summary>
/// As a record, two instances compare equal when all their property values match. Results is
/// compared by reference, so two separately built lists with the same items still make the records
/// unequal.
/// </summary>
public record CloudVehicleResponse : CloudBaseResponse
{
    /// <summary>
    /// String fields start as string.Empty rather than null, so readers can call string methods on
    /// them without null checks unless a caller assigns null.
    /// </summary>
    public string OwnerId { get; set; } = string.Empty;
    public string LicensePlate { get; set; } = string.Empty;
    public string Vin { get; set; } = string.Empty;
    public string KbaNumber { get; set; } = string.Empty;
    public string Manufacturer { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    /// <summary>
    /// Mileage is kept as text, so any numeric parsing or validation is up to the consumer.
    /// </summary>
    public string Mileage { get; set; } = string.Empty;
    /// <summary>
    /// DateTime fields without an initializer default to DateTime.MinValue, which marks a date that
    /// was never set.
    /// </summary>
    public DateTime LastVisitDate { get; set; }
    /// <summary>
    /// Integer fields default to 0, so an unset value cannot be told apart from a real zero.
    /// </summary>
    public int Volume { get; set; }
    public int Power { get; set; }
    /// <summary>
    /// Enum fields default to their Unknown member rather than the enum's first value.
    /// </summary>
    public Fuel Fuel { get; set; } = Fuel.Unknown;
    public bool HasCatalyst { get; set; }
    public bool HasTurboCharger { get; set; }
    public int MaxRpm { get; set; }
    public string MotorCode { get; set; } = string.Empty;
    public string IgnitionSystem { get; set; } = string.Empty;
    public string GearCode { get; set; } = string.Empty;
    public DateTime DateOfFirstRegistration { get; set; }
    public DateTime DateOfLastRegistration { get; set; }
    public int FirstYearOfProduction { get; set; }
    public int LastYearOfProduction { get; set; }
    public int Weight { get; set; }
    public string BrakingSystem { get; set; } = string.Empty;
    public BrakeType ServiceBrake { get; set; } = BrakeType.Unknown;
    public BrakeType SecondaryBrake { get; set; } = BrakeType.Unknown;
    public BrakeType ParkingBrake { get; set; } = BrakeType.Unknown;
    public BrakeControl ParkingBrakeControl { get; set; } = BrakeControl.Unknown;
    public Axle ParkingBrakeAxle { get; set; } = Axle.Unknown;
    public bool HasFourWheelDrive { get; set; }
    public int NoiseTestRpm { get; set; }
    public int NoiseLevel { get; set; }
    public string Tyres { get; set; } = string.Empty;
    public string Symptoms { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public string EmissionKey { get; set; } = string.Empty;
    public string TypeKey { get; set; } = string.Empty;
    public string TecDocKey { get; set; } = string.Empty;
    public string CountryId { get; set; } = string.Empty;
    public string VerbalDescription { get; set; } = string.Empty;
    public bool HasDieselEdc { get; set; }
    public int MaxPermissibleWeight { get; set; }
    public int TechnicalPermissibleWeight { get; set; }
    public int TrailingLoad { get; set; }
    public WeightUnit WeightUnit { get; set; } = WeightUnit.Unknown;
    public int NumberOfExhaustTracts { get; set; }
    public VehicleUse VehicleUse { get; set; } = VehicleUse.Unknown;
    public string MotorIdentificationNumber { get; set; } = string.Empty;
    public int YearOfConstruction { get; set; }
    public int NumberOfAxles { get; set; }
    public Transmission Transmission { get; set; } = Transmission.Unknown;
    public string GovernmentId { get; set; } = string.Empty;
    /// <summary>
    /// Three fixed key and provider pairs are stored as numbered properties rather than as a
    /// collection, so a fourth pair has no slot.
    /// </summary>
    public string OemKey1 { get; set; } = string.Empty;
    public string OemProvider1 { get; set; } = string.Empty;
    public string OemKey2 { get; set; } = string.Empty;
    public string OemProvider2 { get; set; } = string.Empty;
    public string OemKey3 { get; set; } = string.Empty;
    public string OemProvider3 { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public string Color { get; set; } = string.Empty;
    public string FleetNumber { get; set; } = string.Empty;
    public DateTime DateOfDeRegistration { get; set; }
    public bool IsRegistered { get; set; }
    public bool HasEmissionKey { get; set; }
    public int NominalEngineSpeed { get; set; }
    /// <summary>
    /// Defaults to an empty list, so enumerating Results on a fresh instance yields nothing instead
    /// of throwing.
    /// </summary>
    public IEnumerable<CloudResultResponse> Results { get; set; } = new List<CloudResultResponse>();
}
