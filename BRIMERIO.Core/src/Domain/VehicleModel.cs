using BRIMERIO.Core.Enums;

namespace BRIMERIO.Core.Domain;

/// <summary>
/// A vehicle with its test results. Id is the vehicle id used by orders.
/// </summary>
public class VehicleModel : BaseModel
{
    public string OwnerId { get; set; } = string.Empty;
    public string LicensePlate { get; set; } = string.Empty;
    public string Vin { get; set; } = string.Empty;
    public string KbaNumber { get; set; } = string.Empty;
    public string Manufacturer { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string Mileage { get; set; } = string.Empty;
    public DateTime LastVisitDate { get; set; }
    public int Volume { get; set; }
    public int Power { get; set; }
    public Fuel Fuel { get; set; }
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
    public BrakeType ServiceBrake { get; set; }
    public BrakeType SecondaryBrake { get; set; }
    public BrakeType ParkingBrake { get; set; }
    public BrakeControl ParkingBrakeControl { get; set; }
    public Axle ParkingBrakeAxle { get; set; }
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
    public WeightUnit WeightUnit { get; set; }
    public int NumberOfExhaustTracts { get; set; }
    public VehicleUse VehicleUse { get; set; }
    public string MotorIdentificationNumber { get; set; } = string.Empty;
    public int YearOfConstruction { get; set; }
    public int NumberOfAxles { get; set; }
    public Transmission Transmission { get; set; }
    public string GovernmentId { get; set; } = string.Empty;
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
    public IList<ResultModel> Results { get; set; } = new List<ResultModel>();
}
