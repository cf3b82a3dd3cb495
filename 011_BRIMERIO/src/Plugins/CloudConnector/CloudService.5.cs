/*
 * Pulls vehicle data from Cloud DMS and merges it into the local DMS store.
 * SyncVehiclesFromCloudAsync fetches the whole vehicle list in one request. For each vehicle it
 * either overwrites an existing local record or creates a new one through FromCloudResponse, then
 * notifies the optional _dmsConnector. UpdateVehicleData copies the same fields onto a given
 * vehicle and downloads any results it lacks into the equipment results directory. It writes
 * result files but makes no repository call, so storing the updated vehicle is left to its caller.
 */
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Enums;
using CoreEnums = BRIMERIO.Core.Enums;

namespace BRIMERIO.Plugins.CloudConnector;

/// <summary>
/// Cloud DMS pull-based inbound sync: fetches vehicle and result data from Cloud DMS and stores it locally.
/// </summary>
public partial class CloudService : ICloudService, ICloudExport, IDisposable
{
    /// <summary>
    /// Fetches all vehicles from Cloud DMS one by one, applies them to local DMS records
    /// and notifies the DMS connector about each stored vehicle.
    /// </summary>
    public async Task SyncVehiclesFromCloudAsync()
    {
        _logger.LogInformation("Starting vehicle sync from Cloud DMS");

        // All vehicles arrive in a single call, so one failed request stops the whole sync before
        // any local record is touched.
        var response = await GetAllVehiclesFromCloudAsync();

        if (response.IsError)
        {
            // Only the first error's description is logged; any further errors in the result are
            // not reported.
            _logger.LogWarning("Failed to fetch vehicles from Cloud DMS: {error}", response.FirstError.Description);
            return;
        }

        _logger.LogInformation("Syncing {count} vehicles from Cloud DMS", response.Value.Count);

        // Each vehicle is handled on its own, and there is no rollback. If the third of five
        // vehicles fails to store, the first two stay saved and the loop goes on with the fourth.
        foreach (var cloudVehicle in response.Value)
        {
            // The local lookup uses the cloud vehicle's Id directly, so both stores share one
            // identifier.
            var existing = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(cloudVehicle.Id);
            // The property pattern matches only when the lookup succeeded and returned a non-null
            // vehicle. An error result and a null value both fall through to the create path
            // below.
            if (existing is { IsError: false, Value: not null })
            {
                var vehicle = existing.Value;
                // The cloud's LastModified value is kept here, whereas UpdateVehicleData stamps
                // the local current time instead.
                vehicle.LastModified = cloudVehicle.LastModified;
                vehicle.OwnerId = cloudVehicle.OwnerId;
                vehicle.LicensePlate = cloudVehicle.LicensePlate;
                vehicle.Vin = cloudVehicle.Vin;
                vehicle.KbaNumber = cloudVehicle.KbaNumber;
                vehicle.Manufacturer = cloudVehicle.Manufacturer;
                vehicle.Model = cloudVehicle.Model;
                vehicle.Mileage = cloudVehicle.Mileage;
                vehicle.LastVisitDate = cloudVehicle.LastVisitDate;
                vehicle.Volume = cloudVehicle.Volume;
                vehicle.Power = cloudVehicle.Power;
                // Enum casts convert by number and do not check the range. A cloud value with no
                // matching CoreEnums member is stored as that bare number rather than rejected.
                vehicle.Fuel = (CoreEnums.Fuel)cloudVehicle.Fuel;
                vehicle.HasCatalyst = cloudVehicle.HasCatalyst;
                vehicle.HasTurboCharger = cloudVehicle.HasTurboCharger;
                vehicle.MaxRpm = cloudVehicle.MaxRpm;
                vehicle.MotorCode = cloudVehicle.MotorCode;
                vehicle.IgnitionSystem = cloudVehicle.IgnitionSystem;
                vehicle.GearCode = cloudVehicle.GearCode;
                vehicle.DateOfFirstRegistration = cloudVehicle.DateOfFirstRegistration;
                vehicle.DateOfLastRegistration = cloudVehicle.DateOfLastRegistration;
                vehicle.FirstYearOfProduction = cloudVehicle.FirstYearOfProduction;
                vehicle.LastYearOfProduction = cloudVehicle.LastYearOfProduction;
                vehicle.Weight = cloudVehicle.Weight;
                vehicle.BrakingSystem = cloudVehicle.BrakingSystem;
                vehicle.ServiceBrake = (CoreEnums.BrakeType)cloudVehicle.ServiceBrake;
                vehicle.SecondaryBrake = (CoreEnums.BrakeType)cloudVehicle.SecondaryBrake;
                vehicle.ParkingBrake = (CoreEnums.BrakeType)cloudVehicle.ParkingBrake;
                vehicle.ParkingBrakeControl = (CoreEnums.BrakeControl)cloudVehicle.ParkingBrakeControl;
                vehicle.ParkingBrakeAxle = (CoreEnums.Axle)cloudVehicle.ParkingBrakeAxle;
                vehicle.HasFourWheelDrive = cloudVehicle.HasFourWheelDrive;
                vehicle.NoiseTestRpm = cloudVehicle.NoiseTestRpm;
                vehicle.NoiseLevel = cloudVehicle.NoiseLevel;
                vehicle.Tyres = cloudVehicle.Tyres;
                vehicle.Symptoms = cloudVehicle.Symptoms;
                vehicle.Category = cloudVehicle.Category;
                vehicle.EmissionKey = cloudVehicle.EmissionKey;
                vehicle.TypeKey = cloudVehicle.TypeKey;
                vehicle.TecDocKey = cloudVehicle.TecDocKey;
                vehicle.CountryId = cloudVehicle.CountryId;
                vehicle.VerbalDescription = cloudVehicle.VerbalDescription;
                vehicle.HasDieselEdc = cloudVehicle.HasDieselEdc;
                vehicle.MaxPermissibleWeight = cloudVehicle.MaxPermissibleWeight;
                vehicle.TechnicalPermissibleWeight = cloudVehicle.TechnicalPermissibleWeight;
                vehicle.TrailingLoad = cloudVehicle.TrailingLoad;
                vehicle.WeightUnit = (CoreEnums.WeightUnit)cloudVehicle.WeightUnit;
                vehicle.NumberOfExhaustTracts = cloudVehicle.NumberOfExhaustTracts;
                vehicle.VehicleUse = (CoreEnums.VehicleUse)cloudVehicle.VehicleUse;
                vehicle.MotorIdentificationNumber = cloudVehicle.MotorIdentificationNumber;
                vehicle.YearOfConstruction = cloudVehicle.YearOfConstruction;
                vehicle.NumberOfAxles = cloudVehicle.NumberOfAxles;
                vehicle.Transmission = (CoreEnums.Transmission)cloudVehicle.Transmission;
                vehicle.GovernmentId = cloudVehicle.GovernmentId;
                vehicle.OemKey1 = cloudVehicle.OemKey1;
                vehicle.OemProvider1 = cloudVehicle.OemProvider1;
                vehicle.OemKey2 = cloudVehicle.OemKey2;
                vehicle.OemProvider2 = cloudVehicle.OemProvider2;
                vehicle.OemKey3 = cloudVehicle.OemKey3;
                vehicle.OemProvider3 = cloudVehicle.OemProvider3;
                vehicle.Location = cloudVehicle.Location;
                vehicle.Color = cloudVehicle.Color;
                vehicle.FleetNumber = cloudVehicle.FleetNumber;
                vehicle.DateOfDeRegistration = cloudVehicle.DateOfDeRegistration;
                vehicle.IsRegistered = cloudVehicle.IsRegistered;
                vehicle.HasEmissionKey = cloudVehicle.HasEmissionKey;
                // UpdateVehicleData repeats this same field list. A field added to one list is not
                // picked up by the other.
                vehicle.NominalEngineSpeed = cloudVehicle.NominalEngineSpeed;

                // On this path vehicle.Results is left as it was; only the fields assigned above
                // are overwritten before the update.
                var updateResult = await _dmsRepository.DmsVehicleRepository.UpdateAsync(vehicle, false);
                if (updateResult.IsError)
                {
                    _logger.LogError(
                        "Failed to update vehicle '{vehicleId}': {error}", cloudVehicle.Id,
                        updateResult.FirstError.Description);
                    continue;
                }

                // The connector is optional and is told about the vehicle only after the store
                // succeeded. A failed update has already continued past this point.
                if (_dmsConnector is not null)
                {
                    await _dmsConnector.UpdateAwnVehicle(cloudVehicle.Id);
                }

                // Skips the create path so an existing vehicle is never inserted a second time.
                continue;
            }

            // No usable local record was found, so the whole cloud response is converted into a
            // new model by the mapping extension.
            var model = cloudVehicle.FromCloudResponse();

            var createResult = await _dmsRepository.DmsVehicleRepository.CreateAsync(model, false);
            if (createResult.IsError)
            {
                _logger.LogError(
                    "Failed to create vehicle '{vehicleId}': {error}", cloudVehicle.Id,
                    createResult.FirstError.Description);
                continue;
            }

            // Same notification as after an update, so the connector hears about both created and
            // updated vehicles.
            if (_dmsConnector is not null)
            {
                await _dmsConnector.UpdateAwnVehicle(cloudVehicle.Id);
            }
        }

        // Logged even when some vehicles failed; failures show up only as the per-vehicle errors
        // above.
        _logger.LogInformation("Completed vehicle sync from Cloud DMS");
    }

    /// <summary>
    /// Applies the cloud vehicle data to the local vehicle, downloads raw result data from Cloud DMS
    /// and stores it locally.
    /// </summary>
    private async Task UpdateVehicleData(
        VehicleModel vehicle,
        BRIMERIO.PublicModels.Cloud.Response.CloudVehicleResponse response)
    {
        // Local clock time rather than the cloud's LastModified, so the timestamp records when
        // this copy was applied.
        vehicle.LastModified = DateTime.Now;
        vehicle.OwnerId = response.OwnerId;
        vehicle.LicensePlate = response.LicensePlate;
        vehicle.Vin = response.Vin;
        vehicle.KbaNumber = response.KbaNumber;
        vehicle.Manufacturer = response.Manufacturer;
        vehicle.Model = response.Model;
        vehicle.Mileage = response.Mileage;
        vehicle.LastVisitDate = response.LastVisitDate;
        vehicle.Volume = response.Volume;
        vehicle.Power = response.Power;
        // As in the sync loop, these casts pass out-of-range numbers through unchanged.
        vehicle.Fuel = (CoreEnums.Fuel)response.Fuel;
        vehicle.HasCatalyst = response.HasCatalyst;
        vehicle.HasTurboCharger = response.HasTurboCharger;
        vehicle.MaxRpm = response.MaxRpm;
        vehicle.MotorCode = response.MotorCode;
        vehicle.IgnitionSystem = response.IgnitionSystem;
        vehicle.GearCode = response.GearCode;
        vehicle.DateOfFirstRegistration = response.DateOfFirstRegistration;
        vehicle.DateOfLastRegistration = response.DateOfLastRegistration;
        vehicle.FirstYearOfProduction = response.FirstYearOfProduction;
        vehicle.LastYearOfProduction = response.LastYearOfProduction;
        vehicle.Weight = response.Weight;
        vehicle.BrakingSystem = response.BrakingSystem;
        vehicle.ServiceBrake = (CoreEnums.BrakeType)response.ServiceBrake;
        vehicle.SecondaryBrake = (CoreEnums.BrakeType)response.SecondaryBrake;
        vehicle.ParkingBrake = (CoreEnums.BrakeType)response.ParkingBrake;
        vehicle.ParkingBrakeControl = (CoreEnums.BrakeControl)response.ParkingBrakeControl;
        vehicle.ParkingBrakeAxle = (CoreEnums.Axle)response.ParkingBrakeAxle;
        vehicle.HasFourWheelDrive = response.HasFourWheelDrive;
        vehicle.NoiseTestRpm = response.NoiseTestRpm;
        vehicle.NoiseLevel = response.NoiseLevel;
        vehicle.Tyres = response.Tyres;
        vehicle.Symptoms = response.Symptoms;
        vehicle.Category = response.Category;
        vehicle.EmissionKey = response.EmissionKey;
        vehicle.TypeKey = response.TypeKey;
        vehicle.TecDocKey = response.TecDocKey;
        vehicle.CountryId = response.CountryId;
        vehicle.VerbalDescription = response.VerbalDescription;
        vehicle.HasDieselEdc = response.HasDieselEdc;
        vehicle.MaxPermissibleWeight = response.MaxPermissibleWeight;
        vehicle.TechnicalPermissibleWeight = response.TechnicalPermissibleWeight;
        vehicle.TrailingLoad = response.TrailingLoad;
        vehicle.WeightUnit = (CoreEnums.WeightUnit)response.WeightUnit;
        vehicle.NumberOfExhaustTracts = response.NumberOfExhaustTracts;
        vehicle.VehicleUse = (CoreEnums.VehicleUse)response.VehicleUse;
        vehicle.MotorIdentificationNumber = response.MotorIdentificationNumber;
        vehicle.YearOfConstruction = response.YearOfConstruction;
        vehicle.NumberOfAxles = response.NumberOfAxles;
        vehicle.Transmission = (CoreEnums.Transmission)response.Transmission;
        vehicle.GovernmentId = response.GovernmentId;
        vehicle.OemKey1 = response.OemKey1;
        vehicle.OemProvider1 = response.OemProvider1;
        vehicle.OemKey2 = response.OemKey2;
        vehicle.OemProvider2 = response.OemProvider2;
        vehicle.OemKey3 = response.OemKey3;
        vehicle.OemProvider3 = response.OemProvider3;
        vehicle.Location = response.Location;
        vehicle.Color = response.Color;
        vehicle.FleetNumber = response.FleetNumber;
        vehicle.DateOfDeRegistration = response.DateOfDeRegistration;
        vehicle.IsRegistered = response.IsRegistered;
        vehicle.HasEmissionKey = response.HasEmissionKey;
        vehicle.NominalEngineSpeed = response.NominalEngineSpeed;

        // A result is skipped when vehicle.Results already holds its ResultId, checked before any
        // download. The list grows inside the loop, so if the response lists ResultId "a" twice,
        // only the first copy is downloaded and added.
        foreach (var result in response.Results)
        {
            if (vehicle.Results.Any(r => r.ResultId == result.ResultId))
                continue;

            // A failed download drops only that result. The vehicle fields assigned above stay
            // changed and later results are still tried.
            var resultData = await GetRawResult(result.ResultUrl);
            if (resultData.IsError)
            {
                _logger.LogError(resultData.FirstError.Description);
                continue;
            }

            // The file name is the ResultId plus the lower-cased enum name, so "abc" with a member
            // named Foo gives "abc.foo". An undefined ResultType number prints as digits, giving
            // "abc.7".
            var file = $"{result.ResultId}.{result.ResultType.ToString().ToLower()}";
            var filePath = Path.Combine(_platform.ResultsDirectoryEquipment, file);
            // ResultId comes from the remote response, and Path.Combine returns a rooted second
            // argument unchanged. The combined path is therefore checked against the results
            // directory, and a rejected name yields neither a file nor a record.
            if (!IsInsideDirectory(_platform.ResultsDirectoryEquipment, filePath))
            {
                _logger.LogError("{resultId} is not a valid file name", result.ResultId);
                continue;
            }

            // An existing file is never overwritten; it is reused as is, and a result record is
            // still added below.
            if (!File.Exists(filePath))
            {
                await File.WriteAllBytesAsync(filePath, resultData.Value);
                _logger.LogDebug(
                    "Result data for vehicle written to {path}", filePath);
            }
            else
            {
                _logger.LogDebug(
                    "Result data for vehicle already exists as {path}", filePath);
            }

            // The record stores only the file name, not the full path. Received is stamped with
            // local time, and Id and ResultId are taken from the cloud result.
            vehicle.Results.Add(
                new ResultModel
                {
                    Id = result.Id,
                    BriefResult = result.BriefResult,
                    Received = DateTime.Now,
                    ResultType = (CoreEnums.ResultType)result.ResultType,
                    FileName = file,
                    ResultId = result.ResultId
                });
        }
    }
}
