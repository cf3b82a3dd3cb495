// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): the vehicle record a message carries,
// with the members its callers read and write.

namespace AxoNet.AwnCore.Interfaces;

public interface IAwnVehicle : IAwnPayload
{
    string IdentificationNumber { get; set; }
    string LicensePlate { get; set; }
    string KbaNumber { get; set; }
    string KbaNumber1 { get; set; }
    string Manufacturer { get; set; }
    string Model { get; set; }
    string Mileage { get; set; }
    string MotorCode { get; set; }
    string IgnitionSystem { get; set; }
    string GearCode { get; set; }
    string BrakingSystem { get; set; }
    string Tyres { get; set; }
    string Symptom { get; set; }
    string Category { get; set; }
    string TypeKey { get; set; }
    string TecDocKey { get; set; }
    string CountryId { get; set; }
    string VerballyTypeDescription { get; set; }
    string MotorIdentificationNumber { get; set; }
    string GovernmentId { get; set; }
    string OemKey1 { get; set; }
    string OemKey2 { get; set; }
    string OemKey3 { get; set; }
    string OemProvider1 { get; set; }
    string OemProvider2 { get; set; }
    string OemProvider3 { get; set; }
    string Location { get; set; }
    string Color { get; set; }
    string FleetNumber { get; set; }
    string EngineVolume { get; set; }
    string MaxRpm { get; set; }
    string Weight { get; set; }
    string PermissibleMaximumWeight { get; set; }
    string TechnicalMaximumWeight { get; set; }
    string MaximumTrailingLoad { get; set; }
    int EnginePower { get; set; }
    int NoiseTestRpm { get; set; }
    int Noise { get; set; }
    int ExhaustTracts { get; set; }
    int Production { get; set; }
    int NumberOfAxles { get; set; }
    int NominalEngineSpeed { get; set; }
    int ProductionSince { get; set; }
    int ProductionUntil { get; set; }
    bool IsCatalytic { get; set; }
    bool IsTurbo { get; set; }
    bool Is4x4 { get; set; }
    bool IsDieselEDC { get; set; }
    bool IsRegistered { get; set; }
    bool HasEmissionCode { get; set; }
    AwnDateTime LastVisit { get; set; }
    AwnDateTime Registration { get; set; }
    AwnDateTime LastRegistration { get; set; }
    AwnDateTime DeRegistration { get; set; }
    AwnFuel Fuel { get; set; }
    AwnBrakeType ServiceBrake { get; set; }
    AwnBrakeType SecondaryBrake { get; set; }
    AwnBrakeType ParkingBrake { get; set; }
    AwnAxle ParkingBrakeAxle { get; set; }
    AwnBrakeControl ParkingBrakeControl { get; set; }
    AwnWeightUnit WeightUnit { get; set; }
    AwnVehicleUse Use { get; set; }
    AwnTransmission Transmission { get; set; }
}
