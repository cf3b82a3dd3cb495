/*
 * Handles vehicle messages on the order service and sends vehicle updates and deletes to WelteLin.
 * For an incoming update or edit-end, the local vehicle is found through GetVehicleId or the
 * license plate and the changes are applied through a tracker and stored. The vehicle is then
 * echoed back and its inactive order positions are resent. Vehicles that cannot be found go to the
 * unknown-vehicle repository instead. Inserts and deletes are only logged, and queries go to
 * HandleQueryForVehicles.
 */
using AxoNet.AwnCore;
using AxoNet.AwnCore.Exceptions;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Extensions;
using BRIMERIO.Application.Helper;
using BRIMERIO.Application.Tracking;
using BRIMERIO.Application.TrackingModel;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Plugins.EvbeRio;

public partial class EvbeRio
{
    /// <summary>
    /// Marker value that GetVehicleId compares with the OEM provider fields.
    /// </summary>
    private const string CyletorVehicleId = "CyleTor-Vehicle-ID";

    /// <summary>
    /// Keyed by license plate and sent with position 0 and an empty vehicle payload. Unlike
    /// DeleteOrderPosInternal, it does not check the connection first.
    /// </summary>
    private async Task<ErrorOr<Deleted>> DeleteVehicleInternal(VehicleModel vehicle)
    {
        var sendObject = AwnFactory.CreateAwnSend();
        sendObject.Reference.SetIdAndReference(AwnReferenceId.RefVehicleId, vehicle.LicensePlate);
        sendObject.Data = AwnFactory.CreateAwnVehicle();
        sendObject.Pos = 0;
        sendObject.Operation = AwnOperation.OprDelete;
        try
        {
            _logger.LogDebug("Deleting vehicle {id} {licensePlate} from weltelin",
                vehicle.Id, vehicle.LicensePlate);
            await _orderService.SendAsync(sendObject);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }

        return Result.Deleted;
    }

    /// <summary>
    /// Only update and edit-end change data; insert and delete are logged and ignored, and
    /// operations not listed are dropped without a log.
    /// </summary>
    private async Task HandleVehicleFromAwn(IAwnSend received)
    {
        var sender = received.Header.DId + "/" + received.Header.DLoc;
        switch (received.Operation)
        {
            case AwnOperation.OprNop:
            {
                _logger.LogError("Received {ref} with invalid operation from {sender}",
                    received.Reference.ToString(), sender);
                break;
            }
            case AwnOperation.OprInsert:
                _logger.LogInformation("Received {ref} with insert operation from {sender}, ignored",
                    received.Reference.ToString(), sender);
                break;
            case AwnOperation.OprUpdate:
                _logger.LogInformation("Received {ref} with update operation from {sender}",
                    received.Reference.ToString(), sender);
                await UpdateFromAwnVehicle(received);
                break;
            case AwnOperation.OprEditEnd:
            {
                _logger.LogWarning("Received {ref} with update end operation from {sender}, treating as update!",
                    received.Reference.ToString(), sender);
                await UpdateFromAwnVehicle(received);
                break;
            }
            case AwnOperation.OprDelete:
                _logger.LogInformation("Received {ref} with delete operation from {sender}",
                    received.Reference.ToString(), sender);
                break;
            case AwnOperation.OprQuery:
                _logger.LogInformation("Received {ref} with query operation from {sender}",
                    received.Reference.ToString(), sender);
                await HandleQueryForVehicles(received);
                break;
        }
    }

    /// <summary>
    /// Fills the vehicle reference from the model, with an empty order field, and sends it on the
    /// order service; a send exception becomes a Failure.
    /// </summary>
    private async Task<ErrorOr<Updated>> SendAwnVehicleUpdate(VehicleModel vehicle)
    {
        var sendObject = vehicle.ToAwnSend();
        sendObject.Reference.Id = AwnReferenceId.RefVehicleId;
        sendObject.Reference.KbaNumber = vehicle.KbaNumber;
        sendObject.Reference.LicensePlate = vehicle.LicensePlate;
        sendObject.Reference.VehicleIdentificationNumber = vehicle.Vin;
        sendObject.Reference.CustomerNumber = vehicle.OwnerId;
        sendObject.Reference.Order = string.Empty;
        try
        {
            _logger.LogDebug("Sending vehicle {id} update {vin}/{licensePlate} into weltelin",
                vehicle.Id, vehicle.Vin, vehicle.LicensePlate);
            await _orderService.SendAsync(sendObject);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }

        return Result.Updated;
    }

    /// <summary>
    /// Payloads that are not IAwnVehicle are ignored.
    /// </summary>
    private async Task UpdateFromAwnVehicle(IAwnSend received)
    {
        if (received.Data is IAwnVehicle awnVehicle)
        {
            var vehicleResult = await UpdateVehicleFromAwnVehicle(awnVehicle);
            // UpdateVehicleFromAwnVehicle returns the vehicle even when nothing changed, so a
            // known vehicle is always echoed back.
            if (vehicleResult != null) // known vehicle => update from vehicle done
            {
                _logger.LogDebug("sending vehicle update back into WelteLin");
                await SendAwnVehicleUpdate(vehicleResult);
                var orders = await _dmsRepository.DmsOrderRepository.GetByVehicleAsync(vehicleResult.Id);
                foreach (var order in orders)
                {
                    _logger.LogDebug("sending order {id} update back into WelteLin", order.Id);
                    foreach (var position in order.Positions)
                    {
                        // Only positions in the Inactive state are resent; all others are skipped.
                        if (position.Value.State != OrderState.Inactive)
                        {
                            _logger.LogDebug("skipping position {pos} vehicle update because state is {state}", position.Key, position.Value.State);
                            continue;
                        }

                        _logger.LogDebug("Sending position {pos} update back into WelteLin", position.Key);
                        await SendAwnOrderUpdate(order, position.Value);
                    }
                }
            }
            else // unknown vehicle
            {
                await UpdateUnknownVehicleFromAwnVehicle(received, awnVehicle);
            }
        }
    }

    /// <summary>
    /// Builds a complete model from the message and upserts it in the unknown-vehicle repository
    /// under the VIN, or under the license plate when the VIN is empty.
    /// </summary>
    private async Task UpdateUnknownVehicleFromAwnVehicle(IAwnSend received, IAwnVehicle vehicle)
    {
        var model = new VehicleModel
        {
            LastModified = DateTime.Now,
            OwnerId = received.Reference.CustomerNumber,
            Id = string.IsNullOrEmpty(vehicle.IdentificationNumber) ? vehicle.LicensePlate : vehicle.IdentificationNumber,
            LicensePlate = vehicle.LicensePlate,
            Vin = vehicle.IdentificationNumber,
            KbaNumber = vehicle.KbaNumber,
            Manufacturer = vehicle.Manufacturer,
            Model = vehicle.Model,
            Mileage = vehicle.Mileage,
            LastVisitDate = (DateTime)vehicle.LastVisit,
            MotorCode = vehicle.MotorCode,
            IgnitionSystem = vehicle.IgnitionSystem,
            GearCode = vehicle.GearCode,
            BrakingSystem = vehicle.BrakingSystem,
            Tyres = vehicle.Tyres,
            Symptoms = vehicle.Symptom,
            Category = vehicle.Category,
            EmissionKey = vehicle.KbaNumber1,
            TypeKey = vehicle.TypeKey,
            TecDocKey = vehicle.TecDocKey,
            CountryId = vehicle.CountryId,
            VerbalDescription = vehicle.VerballyTypeDescription,
            MotorIdentificationNumber = vehicle.MotorIdentificationNumber,
            GovernmentId = vehicle.GovernmentId,
            OemKey1 = vehicle.OemKey1,
            OemProvider1 = vehicle.OemProvider1,
            OemKey2 = vehicle.OemKey2,
            OemProvider2 = vehicle.OemProvider2,
            OemKey3 = vehicle.OemKey3,
            OemProvider3 = vehicle.OemProvider3,
            Location = vehicle.Location,
            Color = vehicle.Color,
            FleetNumber = vehicle.FleetNumber,
            DateOfFirstRegistration = (DateTime)vehicle.Registration,
            DateOfLastRegistration = (DateTime)vehicle.LastRegistration,
            DateOfDeRegistration = (DateTime)vehicle.DeRegistration
        };
        // Numbers sent as text are taken only when int.TryParse succeeds. "1.6" as engine volume,
        // for example, leaves Volume at its default.
        if (int.TryParse(vehicle.EngineVolume, out var volume)) model.Volume = volume;
        model.Power = vehicle.EnginePower;
        model.HasCatalyst = vehicle.IsCatalytic;
        model.HasTurboCharger = vehicle.IsTurbo;

        if (int.TryParse(vehicle.MaxRpm, out var maxRpm)) model.MaxRpm = maxRpm;
        if (int.TryParse(vehicle.Weight, out var weight)) model.Weight = weight;
        model.HasFourWheelDrive = vehicle.Is4x4;
        model.NoiseTestRpm = vehicle.NoiseTestRpm;
        model.NoiseLevel = vehicle.Noise;
        model.HasDieselEdc = vehicle.IsDieselEDC;

        if (int.TryParse(vehicle.PermissibleMaximumWeight, out var tpm)) model.MaxPermissibleWeight = tpm;
        if (int.TryParse(vehicle.TechnicalMaximumWeight, out var mpm)) model.TechnicalPermissibleWeight = mpm;
        if (int.TryParse(vehicle.MaximumTrailingLoad, out var trailingLoad)) model.TrailingLoad = trailingLoad;
        model.NumberOfExhaustTracts = vehicle.ExhaustTracts;
        model.YearOfConstruction = vehicle.Production;
        model.NumberOfAxles = vehicle.NumberOfAxles;
        model.IsRegistered = vehicle.IsRegistered;
        model.HasEmissionKey = vehicle.HasEmissionCode;
        model.NominalEngineSpeed = vehicle.NominalEngineSpeed;
        model.FirstYearOfProduction = vehicle.ProductionSince;
        model.LastYearOfProduction = vehicle.ProductionUntil;

        model.Fuel = vehicle.Fuel.ToFuel();
        model.ServiceBrake = vehicle.ServiceBrake.ToBrakeType();
        model.SecondaryBrake = vehicle.SecondaryBrake.ToBrakeType();
        model.ParkingBrake = vehicle.ParkingBrake.ToBrakeType();
        model.ParkingBrakeAxle = vehicle.ParkingBrakeAxle.ToAxle();
        model.ParkingBrakeControl = vehicle.ParkingBrakeControl.ToBrakeControl();
        model.WeightUnit = vehicle.WeightUnit.ToWeightUnit();
        model.VehicleUse = vehicle.Use.ToVehicleUse();
        model.Transmission = vehicle.Transmission.ToTransmission();

        // Chooses between update and create so that a vehicle reported again replaces its earlier
        // unknown record.
        if (await _dmsRepository.DmsUnknownVehicleRepository.ExistsAsync(model.Id))
        {
            await _dmsRepository.DmsUnknownVehicleRepository.UpdateAsync(model, keepLastModified: true);
            _logger.LogDebug("Updated vehicle {id} in unknown vehicle repo", model.Id);
        }
        else
        {
            await _dmsRepository.DmsUnknownVehicleRepository.CreateAsync(model, keepLastModified: true);
            _logger.LogDebug("Added vehicle {id} into unknown vehicle repo", model.Id);
        }
    }

    /// <summary>
    /// Finds the vehicle by the id from GetVehicleId and then by license plate, returning null when
    /// both miss. Changes are applied through a tracker and are stored and signalled only when the
    /// tracker recorded any.
    /// </summary>
    private async Task<VehicleModel?> UpdateVehicleFromAwnVehicle(IAwnVehicle vehicle)
    {
        var vehicleId = GetVehicleId(vehicle);
        var vehicleResult = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(vehicleId);
        if (vehicleResult.IsError)
        {
            vehicleResult = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(vehicle.LicensePlate);
            if (vehicleResult.IsError)
            {
                _logger.LogWarning("Vehicle with id {id}, vin {vin}, license plate {licensePlate} not found in dmsRepository, ignored", vehicleId, vehicle.IdentificationNumber, vehicle.LicensePlate);
                return null;
            }
        }

        var model = new TrackingVehicleModel();
        var tracker = new DmsVehicleTracker(_dmsRepository.GetNextEventId(), vehicleResult.Value.Id, model);
        model.SetModel(vehicleResult.Value);
        try
        {
            tracker.StartTracking();
            model.UpdateFromAwnVehicle(vehicle);
            tracker.StopTracking();
            _logger.LogDebug("vehicle updated from weltelin vehicle");
        }
        catch (Exception ex)
        {
            // An exception while applying is only logged; the vehicle is still returned, and
            // whatever the tracker recorded is stored.
            _logger.LogError("{ex}", ex.ToString());
        }

        if (tracker.SignalREvent.Changes.Count > 0)
        {
            model.LastModified = DateTime.Now;
            var vehicleModel = model.GetModel();
            await _dmsRepository.DmsVehicleRepository.UpdateAsync(vehicleModel, keepLastModified: true);
            LogTracking(tracker.SignalREvent);
            _trackingContainer.DmsTrackingQueue.Enqueue(tracker.SignalREvent);
        }
        return vehicleResult.Value;
    }

    /// <summary>
    /// Checks the provider fields in the order 3, 2, 1. The first one equal to CyletorVehicleId
    /// with a non-empty key supplies the id; otherwise the VIN is used. With the marker in
    /// providers 2 and 1, key 2 wins.
    /// </summary>
    private string GetVehicleId(IAwnVehicle vehicle)
    {
        if (vehicle.OemProvider3 == CyletorVehicleId && !string.IsNullOrEmpty(vehicle.OemKey3))
        {
            var vehicleId = vehicle.OemKey3;
            _logger.LogInformation("Using vehicle id from OemKey3: {key}", vehicleId);
            return vehicleId;
        }
        if (vehicle.OemProvider2 == CyletorVehicleId && !string.IsNullOrEmpty(vehicle.OemKey2))
        {
            var vehicleId = vehicle.OemKey2;
            _logger.LogInformation("Using vehicle id from OemKey2: {key}", vehicleId);
            return vehicleId;
        }
        if (vehicle.OemProvider1 == CyletorVehicleId && !string.IsNullOrEmpty(vehicle.OemKey1))
        {
            var vehicleId = vehicle.OemKey1;
            _logger.LogInformation("Using vehicle id from OemKey1: {key}", vehicleId);
            return vehicleId;
        }

        return vehicle.IdentificationNumber;
    }
}
