// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): the payload classes behind the payload
// interfaces. A payload is copied for every receiver, so no two services share one object.

using AxoNet.AwnCore.Interfaces;

namespace AxoNet.AwnCore;

public abstract class AwnPayload : IAwnPayload
{
    public string Data { get; set; } = string.Empty;

    internal virtual AwnPayload Copy() => (AwnPayload)MemberwiseClone();
}

public class AwnData : AwnPayload, IAwnData
{
}

public class AwnMemory : AwnPayload, IAwnMemory
{
    public MemoryStream MemoryData { get; set; } = new();

    internal override AwnPayload Copy()
    {
        var copy = (AwnMemory)base.Copy();
        copy.MemoryData = new MemoryStream(MemoryData.ToArray());
        return copy;
    }
}

public class AwnEncryptedMemory : AwnMemory, IAwnEncryptedMemory
{
    public string EncryptedSessionKey { get; set; } = string.Empty;
}

/// <summary>
/// A file sent through NETMAN. The sender's file is read when it is sent; every receiver gets its
/// own temporary file, which it moves or deletes.
/// </summary>
public class AwnFile : AwnPayload, IAwnFile
{
    public string FileName { get; set; } = string.Empty;

    internal byte[]? Content { get; set; }
}

public class AwnVehicle : AwnPayload, IAwnVehicle
{
    public string IdentificationNumber { get; set; } = string.Empty;
    public string LicensePlate { get; set; } = string.Empty;
    public string KbaNumber { get; set; } = string.Empty;
    public string KbaNumber1 { get; set; } = string.Empty;
    public string Manufacturer { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string Mileage { get; set; } = string.Empty;
    public string MotorCode { get; set; } = string.Empty;
    public string IgnitionSystem { get; set; } = string.Empty;
    public string GearCode { get; set; } = string.Empty;
    public string BrakingSystem { get; set; } = string.Empty;
    public string Tyres { get; set; } = string.Empty;
    public string Symptom { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public string TypeKey { get; set; } = string.Empty;
    public string TecDocKey { get; set; } = string.Empty;
    public string CountryId { get; set; } = string.Empty;
    public string VerballyTypeDescription { get; set; } = string.Empty;
    public string MotorIdentificationNumber { get; set; } = string.Empty;
    public string GovernmentId { get; set; } = string.Empty;
    public string OemKey1 { get; set; } = string.Empty;
    public string OemKey2 { get; set; } = string.Empty;
    public string OemKey3 { get; set; } = string.Empty;
    public string OemProvider1 { get; set; } = string.Empty;
    public string OemProvider2 { get; set; } = string.Empty;
    public string OemProvider3 { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public string Color { get; set; } = string.Empty;
    public string FleetNumber { get; set; } = string.Empty;
    public string EngineVolume { get; set; } = string.Empty;
    public string MaxRpm { get; set; } = string.Empty;
    public string Weight { get; set; } = string.Empty;
    public string PermissibleMaximumWeight { get; set; } = string.Empty;
    public string TechnicalMaximumWeight { get; set; } = string.Empty;
    public string MaximumTrailingLoad { get; set; } = string.Empty;
    public int EnginePower { get; set; }
    public int NoiseTestRpm { get; set; }
    public int Noise { get; set; }
    public int ExhaustTracts { get; set; }
    public int Production { get; set; }
    public int NumberOfAxles { get; set; }
    public int NominalEngineSpeed { get; set; }
    public int ProductionSince { get; set; }
    public int ProductionUntil { get; set; }
    public bool IsCatalytic { get; set; }
    public bool IsTurbo { get; set; }
    public bool Is4x4 { get; set; }
    public bool IsDieselEDC { get; set; }
    public bool IsRegistered { get; set; }
    public bool HasEmissionCode { get; set; }
    public AwnDateTime LastVisit { get; set; }
    public AwnDateTime Registration { get; set; }
    public AwnDateTime LastRegistration { get; set; }
    public AwnDateTime DeRegistration { get; set; }
    public AwnFuel Fuel { get; set; }
    public AwnBrakeType ServiceBrake { get; set; }
    public AwnBrakeType SecondaryBrake { get; set; }
    public AwnBrakeType ParkingBrake { get; set; }
    public AwnAxle ParkingBrakeAxle { get; set; }
    public AwnBrakeControl ParkingBrakeControl { get; set; }
    public AwnWeightUnit WeightUnit { get; set; }
    public AwnVehicleUse Use { get; set; }
    public AwnTransmission Transmission { get; set; }
}

public class AwnOrder : AwnVehicle, IAwnOrder
{
    public string VehicleDBNumber { get; set; } = string.Empty;
    public string VehicleIdentificationNumber { get; set; } = string.Empty;
    public string OrderDId { get; set; } = string.Empty;
    public string OrderPlannedDLoc { get; set; } = string.Empty;
    public string OrderRealDLoc { get; set; } = string.Empty;
    public AwnDateTime OrderPlannedStart { get; set; }
    public AwnDateTime OrderPlannedEnd { get; set; }
    public AwnDateTime OrderRealStart { get; set; }
    public AwnDateTime OrderRealEnd { get; set; }
    public string OrderPlannedWorker { get; set; } = string.Empty;
    public string OrderPlannedWorkerCode { get; set; } = string.Empty;
    public string OrderPlannedGroup { get; set; } = string.Empty;
    public string OrderRealWorker { get; set; } = string.Empty;
    public string OrderRealWorkerCode { get; set; } = string.Empty;
    public string OrderRealGroup { get; set; } = string.Empty;
    public string OrderDescription { get; set; } = string.Empty;
    public string OrderComment { get; set; } = string.Empty;
    public string OrderSecurityToken { get; set; } = string.Empty;
    public AwnOrderState OrderState { get; set; }
    public AwnResult ResultCode { get; set; }
    public string ItemNumber { get; set; } = string.Empty;
    public AwnAmountUnit AmountUnit { get; set; }
    public double NominalAmount { get; set; }
    public double ActualAmount { get; set; }
    public AwnDateTime NextInspection { get; set; }
    public string GeneralUserId { get; set; } = string.Empty;
    public string ExpertiseNumber { get; set; } = string.Empty;
    public string MotorVehicleExpert { get; set; } = string.Empty;
    public string CustomerNumber { get; set; } = string.Empty;
    public string CustomerLastName { get; set; } = string.Empty;
    public string CustomerFirstName { get; set; } = string.Empty;
    public string CustomerCompany { get; set; } = string.Empty;
    public string CustomerTitle { get; set; } = string.Empty;
    public string CustomerAddress { get; set; } = string.Empty;
    public string CustomerZipCode { get; set; } = string.Empty;
    public string CustomerCity { get; set; } = string.Empty;
    public string CustomerState { get; set; } = string.Empty;
    public string CustomerTelephone { get; set; } = string.Empty;
    public string CustomerTelOffice { get; set; } = string.Empty;
    public string CustomerMobile { get; set; } = string.Empty;
    public string CustomerFax { get; set; } = string.Empty;
    public string CustomerEmail { get; set; } = string.Empty;
    public string CustomerComment { get; set; } = string.Empty;
    public string CustomerSocialAccount { get; set; } = string.Empty;
    public string CustomerSocialProvider { get; set; } = string.Empty;
    public string CustomerVoIPAccount { get; set; } = string.Empty;
    public string CustomerVoIPProvider { get; set; } = string.Empty;
    public bool CustomerConsentGranted { get; set; }
}
