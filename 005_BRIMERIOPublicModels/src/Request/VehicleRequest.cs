/*
 * Holds one vehicle's data as an immutable request record, whose init-only properties are set
 * once, either when it is constructed or when it is deserialized. The DataAnnotations attributes
 * only declare limits. They take effect when a validator checks an instance, so building a record
 * with out-of-range values does not fail.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// As a record, two instances compare equal when all their property values match.
/// </summary>
public record VehicleRequest
{
    /// <summary>
    /// Required rejects empty strings by default, so the string.Empty default fails validation
    /// until an Id of 1 to 10 characters is set.
    /// </summary>
    [Required][StringLength(10)] public string Id { get; init; } = string.Empty;
    /// <summary>
    /// StringLength caps only the maximum length, and null passes it, so every optional string may
    /// be left out.
    /// </summary>
    [StringLength(10)] public string? OwnerId { get; init; }
    [StringLength(15)] public string? LicensePlate { get; init; }
    [StringLength(25)] public string? Vin { get; init; }
    [StringLength(10)] public string? KbaNumber { get; init; }
    [StringLength(20)] public string? Manufacturer { get; init; }
    [StringLength(40)] public string? Model { get; init; }
    /// <summary>
    /// Mileage is text capped at 10 characters rather than a number, so no range check applies.
    /// </summary>
    [StringLength(10)] public string? Mileage { get; init; }
    /// <summary>
    /// This DateTime is not nullable and has no attribute, so an unset value stays
    /// DateTime.MinValue and still passes validation.
    /// </summary>
    public DateTime LastVisitDate { get; init; }
    /// <summary>
    /// Volume has no Range attribute, so negative values pass, unlike Power below.
    /// </summary>
    public int Volume { get; init; }
    /// <summary>
    /// Range bounds are inclusive: 0 and 9999 pass and 10000 fails. An unset int is 0, which
    /// passes.
    /// </summary>
    [Range(0, 9999)] public int Power { get; init; }
    /// <summary>
    /// A nullable enum stays null when it is not supplied, which is distinct from every Fuel
    /// member.
    /// </summary>
    public Fuel? Fuel { get; init; }
    public bool HasCatalyst { get; init; }
    public bool HasTurboCharger { get; init; }
    [Range(0, 999999)] public int MaxRpm { get; init; }
    [StringLength(18)] public string? MotorCode { get; init; }
    [StringLength(15)] public string? IgnitionSystem { get; init; }
    [StringLength(10)] public string? GearCode { get; init; }
    public DateTime DateOfFirstRegistration { get; init; }
    public DateTime DateOfLastRegistration { get; init; }
    /// <summary>
    /// Each year is checked on its own, so a first year later than the last year still validates.
    /// </summary>
    [Range(0, 9999)] public int FirstYearOfProduction { get; init; }
    [Range(0, 9999)] public int LastYearOfProduction { get; init; }
    [Range(0, 999999)] public int Weight { get; init; }
    [StringLength(4)] public string? BrakingSystem { get; init; }
    public BrakeType? ServiceBrake { get; init; }
    public BrakeType? SecondaryBrake { get; init; }
    public BrakeType? ParkingBrake { get; init; }
    public BrakeControl? ParkingBrakeControl { get; init; }
    public Axle? ParkingBrakeAxle { get; init; }
    public bool HasFourWheelDrive { get; init; }
    [Range(0, 9999)] public int NoiseTestRpm { get; init; }
    [Range(0, 9999)] public int NoiseLevel { get; init; }
    [StringLength(80)] public string? Tyres { get; init; }
    [StringLength(350)] public string? Symptoms { get; init; }
    [StringLength(3)] public string? Category { get; init; }
    [StringLength(6)] public string? EmissionKey { get; init; }
    [StringLength(4)] public string? TypeKey { get; init; }
    [StringLength(6)] public string? TecDocKey { get; init; }
    [StringLength(3)] public string? CountryId { get; init; }
    [StringLength(30)] public string? VerbalDescription { get; init; }
    public bool HasDieselEdc { get; init; }
    [Range(0, 999999)] public int MaxPermissibleWeight { get; init; }
    [Range(0, 999999)] public int TechnicalPermissibleWeight { get; init; }
    [Range(0, 999999)] public int TrailingLoad { get; init; }
    public WeightUnit? WeightUnit { get; init; }
    [Range(0, 9999)] public int NumberOfExhaustTracts { get; init; }
    public VehicleUse? VehicleUse { get; init; }
    [StringLength(20)] public string? MotorIdentificationNumber { get; init; }
    [Range(0, 9999)] public int YearOfConstruction { get; init; }
    [Range(0, 9999)] public int NumberOfAxles { get; init; }
    public Transmission? Transmission { get; init; }
    [StringLength(18)] public string? GovernmentId { get; init; }
    /// <summary>
    /// Each key and provider is validated separately, so a key without its provider passes.
    /// </summary>
    [StringLength(10)] public string? OemKey1 { get; init; }
    [StringLength(20)] public string? OemProvider1 { get; init; }
    [StringLength(10)] public string? OemKey2 { get; init; }
    [StringLength(20)] public string? OemProvider2 { get; init; }
    [StringLength(10)] public string? OemKey3 { get; init; }
    [StringLength(20)] public string? OemProvider3 { get; init; }
    [StringLength(40)] public string? Location { get; init; }
    [StringLength(20)] public string? Color { get; init; }
    [StringLength(30)] public string? FleetNumber { get; init; }
    public DateTime DateOfDeRegistration { get; init; }
    public bool IsRegistered { get; init; }
    public bool HasEmissionKey { get; init; }
    [Range(0, 9999)] public int NominalEngineSpeed { get; init; }
}
