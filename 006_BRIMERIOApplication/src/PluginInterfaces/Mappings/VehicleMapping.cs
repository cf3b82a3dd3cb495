/*
 * Converts vehicle data between the incoming request, the core VehicleModel, the outgoing response
 * and the cloud request and response shapes, all as extension methods. Data enters through
 * CreateFromRequest or Update, which turn null strings into empty ones and stamp LastModified with
 * the local clock. It leaves through ToResponse and ToCloudRequest, which copy the model field by
 * field and map each result through ResultMapping. FromCloudResponse builds a model back from the
 * cloud copy and sets no Results. Every enum crosses between the core and public enum types by a
 * numeric cast, so both enum sets must keep the same underlying numbers.
 */
using System.Runtime.CompilerServices;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;
using CoreEnums = BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.PluginInterfaces.Mappings;

/// <summary>
/// Request enum fields are nullable, and the two request paths treat a missing enum differently.
/// CreateFromRequest falls back to default, the member with numeric value 0. Update skips the
/// assignment and keeps the model's current value. For example, a request with Fuel null gives a
/// new model Fuel 0, but applied to a model whose Fuel is already set it leaves that Fuel as it
/// was. An enum cast does not check that the number is a named member, so an unnamed number passes
/// through unchanged in every direction. ToResponse and ToCloudRequest build Results with Select,
/// which is evaluated lazily, so the result mapping runs only when the returned sequence is
/// enumerated.
/// </summary>
public static class VehicleMapping
{
    // This class maps between request, response and cloud request models.
    
    /// <summary>
    /// Creates a new <see cref="VehicleModel"/> instance from the given <see cref="VehicleRequest"/> instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static VehicleModel CreateFromRequest(this VehicleRequest d) => new()
    {
        LastModified = DateTime.Now,
        Id = d.Id,
        OwnerId = d.OwnerId ?? string.Empty,
        LicensePlate = d.LicensePlate ?? string.Empty,
        Vin = d.Vin ?? string.Empty,
        KbaNumber = d.KbaNumber ?? string.Empty,
        Manufacturer = d.Manufacturer ?? string.Empty,
        Model = d.Model ?? string.Empty,
        Mileage = d.Mileage ?? string.Empty,
        LastVisitDate = d.LastVisitDate,
        Volume = d.Volume,
        Power = d.Power, 
        Fuel = (CoreEnums.Fuel?)d.Fuel ?? default,
        HasCatalyst = d.HasCatalyst,
        HasTurboCharger = d.HasTurboCharger,
        MaxRpm = d.MaxRpm,
        MotorCode = d.MotorCode ?? string.Empty,
        IgnitionSystem = d.IgnitionSystem ?? string.Empty,
        GearCode = d.GearCode ?? string.Empty,
        DateOfFirstRegistration = d.DateOfFirstRegistration,
        DateOfLastRegistration = d.DateOfLastRegistration,
        FirstYearOfProduction = d.FirstYearOfProduction,
        LastYearOfProduction = d.LastYearOfProduction,
        Weight = d.Weight,
        BrakingSystem = d.BrakingSystem ?? string.Empty,
        ServiceBrake = (CoreEnums.BrakeType?)d.ServiceBrake ?? default,
        SecondaryBrake = (CoreEnums.BrakeType?)d.SecondaryBrake ?? default,
        ParkingBrake = (CoreEnums.BrakeType?)d.ParkingBrake ?? default,
        ParkingBrakeControl = (CoreEnums.BrakeControl?)d.ParkingBrakeControl ?? default,
        ParkingBrakeAxle = (CoreEnums.Axle?)d.ParkingBrakeAxle ?? default,
        HasFourWheelDrive = d.HasFourWheelDrive,
        NoiseTestRpm = d.NoiseTestRpm,
        NoiseLevel = d.NoiseLevel,
        Tyres = d.Tyres ?? string.Empty,
        Symptoms = d.Symptoms ?? string.Empty,
        Category = d.Category ?? string.Empty,
        EmissionKey = d.EmissionKey ?? string.Empty,
        TypeKey = d.TypeKey ?? string.Empty,
        TecDocKey = d.TecDocKey ?? string.Empty,
        CountryId = d.CountryId ?? string.Empty,
        VerbalDescription = d.VerbalDescription ?? string.Empty,
        HasDieselEdc = d.HasDieselEdc,
        MaxPermissibleWeight = d.MaxPermissibleWeight,
        TechnicalPermissibleWeight = d.TechnicalPermissibleWeight,
        TrailingLoad = d.TrailingLoad,
        WeightUnit = (CoreEnums.WeightUnit?)d.WeightUnit ?? default,
        NumberOfExhaustTracts = d.NumberOfExhaustTracts,
        VehicleUse = (CoreEnums.VehicleUse?)d.VehicleUse ?? default,
        MotorIdentificationNumber = d.MotorIdentificationNumber ?? string.Empty,
        YearOfConstruction = d.YearOfConstruction,
        NumberOfAxles = d.NumberOfAxles,
        Transmission = (CoreEnums.Transmission?)d.Transmission ?? default,
        GovernmentId = d.GovernmentId ?? string.Empty,
        OemKey1 = d.OemKey1 ?? string.Empty,
        OemProvider1 = d.OemProvider1 ?? string.Empty,
        OemKey2 = d.OemKey2 ?? string.Empty,
        OemProvider2 = d.OemProvider2 ?? string.Empty,
        OemKey3 = d.OemKey3 ?? string.Empty,
        OemProvider3 = d.OemProvider3 ?? string.Empty,
        Location = d.Location ?? string.Empty,
        Color = d.Color ?? string.Empty,
        FleetNumber = d.FleetNumber ?? string.Empty,
        DateOfDeRegistration = d.DateOfDeRegistration,
        IsRegistered = d.IsRegistered,
        HasEmissionKey = d.HasEmissionKey,
        NominalEngineSpeed = d.NominalEngineSpeed
    };


    /// <summary>
    /// Converts a <see cref="VehicleModel"/> instance to a <see cref="VehicleResponse"/> instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static VehicleResponse ToResponse(this VehicleModel d) => new()
    {
        LastModified = d.LastModified,
        Id = d.Id,
        OwnerId = d.OwnerId,
        LicensePlate = d.LicensePlate,
        Vin = d.Vin,
        KbaNumber = d.KbaNumber,
        Manufacturer = d.Manufacturer,
        Model = d.Model,
        Mileage = d.Mileage,
        LastVisitDate = d.LastVisitDate,
        Volume = d.Volume,
        Power = d.Power,
        Fuel = (PublicModels.Enums.Fuel)d.Fuel,
        HasCatalyst = d.HasCatalyst,
        HasTurboCharger = d.HasTurboCharger,
        MaxRpm = d.MaxRpm,
        MotorCode = d.MotorCode,
        IgnitionSystem = d.IgnitionSystem,
        GearCode = d.GearCode,
        DateOfFirstRegistration = d.DateOfFirstRegistration,
        DateOfLastRegistration = d.DateOfLastRegistration,
        FirstYearOfProduction = d.FirstYearOfProduction,
        LastYearOfProduction = d.LastYearOfProduction,
        Weight = d.Weight,
        BrakingSystem = d.BrakingSystem,
        ServiceBrake = (PublicModels.Enums.BrakeType)d.ServiceBrake,
        SecondaryBrake = (PublicModels.Enums.BrakeType)d.SecondaryBrake,
        ParkingBrake = (PublicModels.Enums.BrakeType)d.ParkingBrake,
        ParkingBrakeControl = (PublicModels.Enums.BrakeControl)d.ParkingBrakeControl,
        ParkingBrakeAxle = (PublicModels.Enums.Axle)d.ParkingBrakeAxle,
        HasFourWheelDrive = d.HasFourWheelDrive,
        NoiseTestRpm = d.NoiseTestRpm,
        NoiseLevel = d.NoiseLevel,
        Tyres = d.Tyres,
        Symptoms = d.Symptoms,
        Category = d.Category,
        EmissionKey = d.EmissionKey,
        TypeKey = d.TypeKey,
        TecDocKey = d.TecDocKey,
        CountryId = d.CountryId,
        VerbalDescription = d.VerbalDescription,
        HasDieselEdc = d.HasDieselEdc,
        MaxPermissibleWeight = d.MaxPermissibleWeight,
        TechnicalPermissibleWeight = d.TechnicalPermissibleWeight,
        TrailingLoad = d.TrailingLoad,
        WeightUnit = (PublicModels.Enums.WeightUnit)d.WeightUnit,
        NumberOfExhaustTracts = d.NumberOfExhaustTracts,
        VehicleUse = (PublicModels.Enums.VehicleUse)d.VehicleUse,
        MotorIdentificationNumber = d.MotorIdentificationNumber,
        YearOfConstruction = d.YearOfConstruction,
        NumberOfAxles = d.NumberOfAxles,
        Transmission = (PublicModels.Enums.Transmission)d.Transmission,
        GovernmentId = d.GovernmentId,
        OemKey1 = d.OemKey1,
        OemProvider1 = d.OemProvider1,
        OemKey2 = d.OemKey2,
        OemProvider2 = d.OemProvider2,
        OemKey3 = d.OemKey3,
        OemProvider3 = d.OemProvider3,
        Location = d.Location,
        Color = d.Color,
        FleetNumber = d.FleetNumber,
        DateOfDeRegistration = d.DateOfDeRegistration,
        IsRegistered = d.IsRegistered,
        HasEmissionKey = d.HasEmissionKey,
        NominalEngineSpeed = d.NominalEngineSpeed,
        Results = d.Results.Select(x => ResultMapping.ToResponse(x))
    };


    /// <summary>
    /// Updates a <see cref="VehicleModel"/> instance with the values from a <see cref="VehicleRequest"/> instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Update(this VehicleModel d, VehicleRequest o)
    {
        // The stamp is the local clock at the moment Update runs, not a value from the request.
        // ToCloudRequest then sends this time onward, while FromCloudResponse keeps the cloud's
        // own LastModified instead of taking a new one.
        d.LastModified = DateTime.Now;
        // The request's Id replaces the model's Id without any comparison, so a caller that looked
        // the model up by another key must make sure the two agree.
        d.Id = o.Id;
        // A null string in the request does not mean "leave unchanged" here. It clears the field
        // to an empty string, for example OwnerId null turns a stored owner into "". Only the enum
        // fields further down keep their old value when the request leaves them out.
        d.OwnerId = o.OwnerId ?? string.Empty;
        d.LicensePlate = o.LicensePlate ?? string.Empty;
        d.Vin = o.Vin ?? string.Empty;
        d.KbaNumber = o.KbaNumber ?? string.Empty;
        d.Manufacturer = o.Manufacturer ?? string.Empty;
        d.Model = o.Model ?? string.Empty;
        d.Mileage = o.Mileage ?? string.Empty;
        // Dates and numeric values are copied as they are, with no fallback, so the request's
        // value replaces the stored one even when the request carries no value.
        d.LastVisitDate = o.LastVisitDate;
        d.Volume = o.Volume;
        d.Power = o.Power;
        // The guard makes a missing Fuel keep the model's current value, so a partial request
        // cannot reset it to 0. A present value is cast by number from the public enum to the core
        // enum.
        if (o.Fuel is not null)
            d.Fuel = (CoreEnums.Fuel)o.Fuel.Value;
        // Flags are copied directly from the request, so each call writes the request's flag value
        // into the model.
        d.HasCatalyst = o.HasCatalyst;
        d.HasTurboCharger = o.HasTurboCharger;
        d.MaxRpm = o.MaxRpm;
        // Engine identification strings follow the same null-to-empty rule as the fields above. A
        // request that omits them wipes whatever the model stored.
        d.MotorCode = o.MotorCode ?? string.Empty;
        d.IgnitionSystem = o.IgnitionSystem ?? string.Empty;
        d.GearCode = o.GearCode ?? string.Empty;
        // The two registration dates and the two production years are copied independently, and
        // nothing here checks their order.
        d.DateOfFirstRegistration = o.DateOfFirstRegistration;
        d.DateOfLastRegistration = o.DateOfLastRegistration;
        d.FirstYearOfProduction = o.FirstYearOfProduction;
        d.LastYearOfProduction = o.LastYearOfProduction;
        // Weight is overwritten unconditionally, while WeightUnit further down is only written
        // when the request supplies one. Changing the number without a unit therefore keeps the
        // old unit attached to the new number.
        d.Weight = o.Weight;
        // BrakingSystem is text and so is cleared to empty when missing, unlike the brake enums
        // that follow.
        d.BrakingSystem = o.BrakingSystem ?? string.Empty;
        // Each brake setting has its own guard. A request may change ServiceBrake alone, and the
        // secondary brake, parking brake, its control and its axle then keep their stored values.
        if (o.ServiceBrake is not null)
            d.ServiceBrake = (CoreEnums.BrakeType)o.ServiceBrake.Value;
        // Guarded the same way as ServiceBrake. A null SecondaryBrake leaves the stored value, and
        // a present one is cast by number.
        if (o.SecondaryBrake is not null)
            d.SecondaryBrake = (CoreEnums.BrakeType)o.SecondaryBrake.Value;
        // ParkingBrake, ParkingBrakeControl and ParkingBrakeAxle are updated separately, so after
        // a partial request they can come from different updates.
        if (o.ParkingBrake is not null)
            d.ParkingBrake = (CoreEnums.BrakeType)o.ParkingBrake.Value;
        if (o.ParkingBrakeControl is not null)
            d.ParkingBrakeControl = (CoreEnums.BrakeControl)o.ParkingBrakeControl.Value;
        if (o.ParkingBrakeAxle is not null)
            d.ParkingBrakeAxle = (CoreEnums.Axle)o.ParkingBrakeAxle.Value;
        // Copied directly, with no dependence on NumberOfAxles or any other field.
        d.HasFourWheelDrive = o.HasFourWheelDrive;
        // The noise test rpm and the noise level are overwritten as a pair, but each is copied
        // separately, so one can be present while the other is not.
        d.NoiseTestRpm = o.NoiseTestRpm;
        d.NoiseLevel = o.NoiseLevel;
        d.Tyres = o.Tyres ?? string.Empty;
        d.Symptoms = o.Symptoms ?? string.Empty;
        d.Category = o.Category ?? string.Empty;
        // EmissionKey text and the HasEmissionKey flag further down are set independently, so the
        // flag is not derived from whether this string is empty.
        d.EmissionKey = o.EmissionKey ?? string.Empty;
        d.TypeKey = o.TypeKey ?? string.Empty;
        // Catalogue keys are plain text copied with the same null-to-empty rule. A request that
        // omits TecDocKey clears the stored key.
        d.TecDocKey = o.TecDocKey ?? string.Empty;
        d.CountryId = o.CountryId ?? string.Empty;
        d.VerbalDescription = o.VerbalDescription ?? string.Empty;
        d.HasDieselEdc = o.HasDieselEdc;
        // The three weight limits are copied unconditionally and are read in whatever unit the
        // model holds after the WeightUnit step below.
        d.MaxPermissibleWeight = o.MaxPermissibleWeight;
        d.TechnicalPermissibleWeight = o.TechnicalPermissibleWeight;
        d.TrailingLoad = o.TrailingLoad;
        // A null WeightUnit keeps the stored unit. For example, stored unit U with a request
        // carrying Weight 1500 and no unit leaves the model at 1500 in unit U.
        if (o.WeightUnit is not null)
            d.WeightUnit = (CoreEnums.WeightUnit)o.WeightUnit.Value;
        // Copied directly. Only enum-typed fields are guarded against a missing value in this
        // method.
        d.NumberOfExhaustTracts = o.NumberOfExhaustTracts;
        // VehicleUse keeps its stored value when the request leaves it out, and is otherwise cast
        // by number into the core enum.
        if (o.VehicleUse is not null)
            d.VehicleUse = (CoreEnums.VehicleUse)o.VehicleUse.Value;
        // The motor identification number is text and is cleared to empty when missing, even
        // though the motor code above was set in the same call.
        d.MotorIdentificationNumber = o.MotorIdentificationNumber ?? string.Empty;
        d.YearOfConstruction = o.YearOfConstruction;
        // NumberOfAxles is not checked against ParkingBrakeAxle or HasFourWheelDrive, and each
        // field keeps its own value.
        d.NumberOfAxles = o.NumberOfAxles;
        // Transmission is the last guarded enum, so a missing value keeps the stored transmission
        // and a present one is cast by number.
        if (o.Transmission is not null)
            d.Transmission = (CoreEnums.Transmission)o.Transmission.Value;
        d.GovernmentId = o.GovernmentId ?? string.Empty;
        // The three key and provider pairs are copied slot by slot, with no reordering or merging.
        // A request that fills only slot 2 clears slots 1 and 3 to empty strings.
        d.OemKey1 = o.OemKey1 ?? string.Empty;
        d.OemProvider1 = o.OemProvider1 ?? string.Empty;
        d.OemKey2 = o.OemKey2 ?? string.Empty;
        d.OemProvider2 = o.OemProvider2 ?? string.Empty;
        d.OemKey3 = o.OemKey3 ?? string.Empty;
        d.OemProvider3 = o.OemProvider3 ?? string.Empty;
        // Location, Color and FleetNumber are free text with the usual null-to-empty replacement.
        d.Location = o.Location ?? string.Empty;
        d.Color = o.Color ?? string.Empty;
        d.FleetNumber = o.FleetNumber ?? string.Empty;
        // The de-registration date and IsRegistered are written independently, and nothing here
        // makes them consistent with each other or with the registration dates above.
        d.DateOfDeRegistration = o.DateOfDeRegistration;
        d.IsRegistered = o.IsRegistered;
        d.HasEmissionKey = o.HasEmissionKey;
        // Results is not assigned in Update, so the model keeps the results it already had.
        // LastModified, set first, is the only value that does not come from the request.
        d.NominalEngineSpeed = o.NominalEngineSpeed;
    }

    /// <summary>
    /// Converts a <see cref="VehicleModel"/> instance to a <see cref="CloudVehicleRequest"/> instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static CloudVehicleRequest ToCloudRequest(this VehicleModel d) => new()
    {
        LastModified = d.LastModified,
        Id = d.Id,
        OwnerId = d.OwnerId,
        LicensePlate = d.LicensePlate,
        Vin = d.Vin,
        KbaNumber = d.KbaNumber,
        Manufacturer = d.Manufacturer,
        Model = d.Model,
        Mileage = d.Mileage,
        LastVisitDate = d.LastVisitDate,
        Volume = d.Volume,
        Power = d.Power,
        Fuel = (PublicModels.Enums.Fuel)d.Fuel,
        HasCatalyst = d.HasCatalyst,
        HasTurboCharger = d.HasTurboCharger,
        MaxRpm = d.MaxRpm,
        MotorCode = d.MotorCode,
        IgnitionSystem = d.IgnitionSystem,
        GearCode = d.GearCode,
        DateOfFirstRegistration = d.DateOfFirstRegistration,
        DateOfLastRegistration = d.DateOfLastRegistration,
        FirstYearOfProduction = d.FirstYearOfProduction,
        LastYearOfProduction = d.LastYearOfProduction,
        Weight = d.Weight,
        BrakingSystem = d.BrakingSystem,
        ServiceBrake = (PublicModels.Enums.BrakeType)d.ServiceBrake,
        SecondaryBrake = (PublicModels.Enums.BrakeType)d.SecondaryBrake,
        ParkingBrake = (PublicModels.Enums.BrakeType)d.ParkingBrake,
        ParkingBrakeControl = (PublicModels.Enums.BrakeControl)d.ParkingBrakeControl,
        ParkingBrakeAxle = (PublicModels.Enums.Axle)d.ParkingBrakeAxle,
        HasFourWheelDrive = d.HasFourWheelDrive,
        NoiseTestRpm = d.NoiseTestRpm,
        NoiseLevel = d.NoiseLevel,
        Tyres = d.Tyres,
        Symptoms = d.Symptoms,
        Category = d.Category,
        EmissionKey = d.EmissionKey,
        TypeKey = d.TypeKey,
        TecDocKey = d.TecDocKey,
        CountryId = d.CountryId,
        VerbalDescription = d.VerbalDescription,
        HasDieselEdc = d.HasDieselEdc,
        MaxPermissibleWeight = d.MaxPermissibleWeight,
        TechnicalPermissibleWeight = d.TechnicalPermissibleWeight,
        TrailingLoad = d.TrailingLoad,
        WeightUnit = (PublicModels.Enums.WeightUnit)d.WeightUnit,
        NumberOfExhaustTracts = d.NumberOfExhaustTracts,
        VehicleUse = (PublicModels.Enums.VehicleUse)d.VehicleUse,
        MotorIdentificationNumber = d.MotorIdentificationNumber,
        YearOfConstruction = d.YearOfConstruction,
        NumberOfAxles = d.NumberOfAxles,
        Transmission = (PublicModels.Enums.Transmission)d.Transmission,
        GovernmentId = d.GovernmentId,
        OemKey1 = d.OemKey1,
        OemProvider1 = d.OemProvider1,
        OemKey2 = d.OemKey2,
        OemProvider2 = d.OemProvider2,
        OemKey3 = d.OemKey3,
        OemProvider3 = d.OemProvider3,
        Location = d.Location,
        Color = d.Color,
        FleetNumber = d.FleetNumber,
        DateOfDeRegistration = d.DateOfDeRegistration,
        IsRegistered = d.IsRegistered,
        HasEmissionKey = d.HasEmissionKey,
        NominalEngineSpeed = d.NominalEngineSpeed,
        Results = d.Results.Select(x => ResultMapping.ToCloudRequest(x))
    };

    /// <summary>
    /// Builds a vehicle from the cloud's copy; enums are taken by number. Results are not carried
    /// over: result files come from the cloud one by one.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static VehicleModel FromCloudResponse(this CloudVehicleResponse d) => new()
    {
        LastModified = d.LastModified,
        Id = d.Id,
        OwnerId = d.OwnerId ?? string.Empty,
        LicensePlate = d.LicensePlate ?? string.Empty,
        Vin = d.Vin ?? string.Empty,
        KbaNumber = d.KbaNumber ?? string.Empty,
        Manufacturer = d.Manufacturer ?? string.Empty,
        Model = d.Model ?? string.Empty,
        Mileage = d.Mileage ?? string.Empty,
        LastVisitDate = d.LastVisitDate,
        Volume = d.Volume,
        Power = d.Power,
        Fuel = (CoreEnums.Fuel)d.Fuel,
        HasCatalyst = d.HasCatalyst,
        HasTurboCharger = d.HasTurboCharger,
        MaxRpm = d.MaxRpm,
        MotorCode = d.MotorCode ?? string.Empty,
        IgnitionSystem = d.IgnitionSystem ?? string.Empty,
        GearCode = d.GearCode ?? string.Empty,
        DateOfFirstRegistration = d.DateOfFirstRegistration,
        DateOfLastRegistration = d.DateOfLastRegistration,
        FirstYearOfProduction = d.FirstYearOfProduction,
        LastYearOfProduction = d.LastYearOfProduction,
        Weight = d.Weight,
        BrakingSystem = d.BrakingSystem ?? string.Empty,
        ServiceBrake = (CoreEnums.BrakeType)d.ServiceBrake,
        SecondaryBrake = (CoreEnums.BrakeType)d.SecondaryBrake,
        ParkingBrake = (CoreEnums.BrakeType)d.ParkingBrake,
        ParkingBrakeControl = (CoreEnums.BrakeControl)d.ParkingBrakeControl,
        ParkingBrakeAxle = (CoreEnums.Axle)d.ParkingBrakeAxle,
        HasFourWheelDrive = d.HasFourWheelDrive,
        NoiseTestRpm = d.NoiseTestRpm,
        NoiseLevel = d.NoiseLevel,
        Tyres = d.Tyres ?? string.Empty,
        Symptoms = d.Symptoms ?? string.Empty,
        Category = d.Category ?? string.Empty,
        EmissionKey = d.EmissionKey ?? string.Empty,
        TypeKey = d.TypeKey ?? string.Empty,
        TecDocKey = d.TecDocKey ?? string.Empty,
        CountryId = d.CountryId ?? string.Empty,
        VerbalDescription = d.VerbalDescription ?? string.Empty,
        HasDieselEdc = d.HasDieselEdc,
        MaxPermissibleWeight = d.MaxPermissibleWeight,
        TechnicalPermissibleWeight = d.TechnicalPermissibleWeight,
        TrailingLoad = d.TrailingLoad,
        WeightUnit = (CoreEnums.WeightUnit)d.WeightUnit,
        NumberOfExhaustTracts = d.NumberOfExhaustTracts,
        VehicleUse = (CoreEnums.VehicleUse)d.VehicleUse,
        MotorIdentificationNumber = d.MotorIdentificationNumber ?? string.Empty,
        YearOfConstruction = d.YearOfConstruction,
        NumberOfAxles = d.NumberOfAxles,
        Transmission = (CoreEnums.Transmission)d.Transmission,
        GovernmentId = d.GovernmentId ?? string.Empty,
        OemKey1 = d.OemKey1 ?? string.Empty,
        OemProvider1 = d.OemProvider1 ?? string.Empty,
        OemKey2 = d.OemKey2 ?? string.Empty,
        OemProvider2 = d.OemProvider2 ?? string.Empty,
        OemKey3 = d.OemKey3 ?? string.Empty,
        OemProvider3 = d.OemProvider3 ?? string.Empty,
        Location = d.Location ?? string.Empty,
        Color = d.Color ?? string.Empty,
        FleetNumber = d.FleetNumber ?? string.Empty,
        DateOfDeRegistration = d.DateOfDeRegistration,
        IsRegistered = d.IsRegistered,
        HasEmissionKey = d.HasEmissionKey,
        NominalEngineSpeed = d.NominalEngineSpeed
    };
}
