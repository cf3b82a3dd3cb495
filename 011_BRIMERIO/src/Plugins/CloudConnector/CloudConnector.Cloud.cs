/*
 * Partial CloudService code that moves data between the cloud DMS, the local DMS repository and
 * the equipment and DMS connectors. The sync methods pull owner and order lists from the cloud and
 * upsert each record locally; for orders they then notify the DMS connector. The reaction handlers
 * each serve one kind of CloudEvent: some fetch M2M data or key material from the cloud and hand
 * it to a connector, and others read local or connector state and PUT it to the cloud. Every
 * handler reports its outcome as an ErrorOr and logs failures. Handlers that need a connector
 * check for null first, so a missing connector becomes a Failure and is not thrown.
 */
using ErrorOr;
using BRIMERIO.Application.PluginInterfaces;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Notification;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace BRIMERIO.Plugins.CloudConnector;

public partial class CloudService : ICloudService, ICloudExport
{
#region Cloud Request Methods

    /// <summary>
    /// Downloads the raw body at a result URL and returns it as bytes; an empty body and any
    /// exception both become an Unexpected error, so callers get an ErrorOr and never a throw.
    /// </summary>
    private async Task<ErrorOr<byte[]>> GetRawResult(string resultUrl)
    {
        try
        {
            var path = resultUrl.StartsWith("http") 
                ? new Uri(resultUrl).PathAndQuery 
                : resultUrl;

            var resultBytes = await _httpClient.GetByteArrayAsync(path);

            // A zero-length download is treated as a failure here and not passed on as a valid
            // empty result.
            if (resultBytes.Length == 0)
            {
                _logger.LogWarning("Got empty response for resultUrl '{resultUrl}'", resultUrl);
                return Error.Unexpected("General.Unexpected", "Empty response");
            }

            _logger.LogDebug("Received result data from Cloud DMS for '{resultUrl}'", resultUrl);
            return resultBytes;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Got unexpected error '{message}' for resultUrl '{resultUrl}'", ex.Message, resultUrl);
            return Error.Unexpected("General.Unexpected", ex.Message);
        }
        
    }

#endregion
#region Cloud Sync Methods

    /// <summary>
    /// Runs the vehicle, owner and order syncs one after another, each awaited before the next
    /// starts. The owner and order syncs only log their own failures, so success is returned once
    /// all three have completed.
    /// </summary>
    private async Task<ErrorOr<Success>> PerformInitialDataSyncAsync()
    {
        await SyncVehiclesFromCloudAsync();
        await SyncOwnersFromCloudAsync();
        await SyncOrdersFromCloudAsync();

        return Result.Success;
    }
    
    /// <summary>
    /// Upserts every cloud owner into the local owner repository by Id. A failed fetch logs a
    /// warning and leaves local data untouched, and a failure on one owner is logged without
    /// stopping the loop.
    /// </summary>
    private async Task SyncOwnersFromCloudAsync()
    {
        var result = await GetAllOwnersFromCloudAsync();
        if (result.IsError)
        {
            _logger.LogWarning(
                "Failed to fetch owners from Cloud DMS: {error}",
                result.FirstError.Description);
            return;
        }
    
        _logger.LogInformation(
            "Syncing {count} owners from Cloud DMS",
            result.Value.Count);
    
        foreach (var owner in result.Value)
        {
            var existing = await _dmsRepository.DmsOwnerRepository
                .GetByIdAsync(owner.Id);
    
            // The update path is taken only when the lookup succeeded and found a record. A lookup
            // error or a null value both fall through to the create path.
            if (!existing.IsError && existing.Value != null)
            {
                // Every owner field, LastModified included, is overwritten with the cloud value,
                // so the local record becomes a copy of the cloud one.
                existing.Value.LastModified = owner.LastModified;
                existing.Value.LastName = owner.LastName;
                existing.Value.FirstName = owner.FirstName;
                existing.Value.Address = owner.Address;
                existing.Value.ZipCode = owner.ZipCode;
                existing.Value.City = owner.City;
                existing.Value.Telephone = owner.Telephone;
                existing.Value.Fax = owner.Fax;
                existing.Value.Comment = owner.Comment;
                existing.Value.Company = owner.Company;
                existing.Value.Title = owner.Title;
                existing.Value.Mobile = owner.Mobile;
                existing.Value.State = owner.State;
                existing.Value.TelOffice = owner.TelOffice;
                existing.Value.Email = owner.Email;
                existing.Value.SocialAccount = owner.SocialAccount;
                existing.Value.SocialProvider = owner.SocialProvider;
                existing.Value.VoIPAccount = owner.VoIPAccount;
                existing.Value.VoIPProvider = owner.VoIPProvider;
                existing.Value.ConsentGranted = owner.ConsentGranted;
                
                // keepLastModified is set to true, which asks the repository to keep the cloud
                // timestamp just copied rather than set its own.
                var updateResult = await _dmsRepository.DmsOwnerRepository
                    .UpdateAsync(existing.Value, keepLastModified: true);
    
                if (updateResult.IsError)
                {
                    _logger.LogError(
                        "Failed to update owner '{ownerId}': {error}",
                        owner.Id,
                        updateResult.FirstError.Description);
                }
            }
            else
            {
                // New owners are built by OwnerMapping from the cloud response. They are created
                // with the cloud timestamp kept, the same as on update.
                var newOwner = OwnerMapping.FromCloudResponse(owner);
                var createResult = await _dmsRepository.DmsOwnerRepository
                    .CreateAsync(newOwner, keepLastModified: true);
    
                if (createResult.IsError)
                {
                    _logger.LogError(
                        "Failed to create owner '{ownerId}': {error}",
                        owner.Id,
                        createResult.FirstError.Description);
                }
            }
        }
    
        _logger.LogInformation("Completed owner sync from Cloud DMS");
    }

    /// <summary>
    /// Upserts every cloud order by Id, following the same pattern as the owner sync. After each
    /// successful write it also tells the DMS connector about the order, but only when a connector
    /// is present.
    /// </summary>
    private async Task SyncOrdersFromCloudAsync()
    {
        var result = await GetAllOrdersFromCloudAsync();
        if (result.IsError)
        {
            _logger.LogWarning(
                "Failed to fetch orders from Cloud DMS: {error}",
                result.FirstError.Description);
            return;
        }

        _logger.LogInformation(
            "Syncing {count} orders from Cloud DMS",
            result.Value.Count);

        foreach (var order in result.Value)
        {
            var existing = await _dmsRepository.DmsOrderRepository
                .GetByIdAsync(order.Id);

            if (!existing.IsError && existing.Value != null)
            {
                // Only LastModified and VehicleId are taken from the cloud for an existing order.
                // All other local order data, positions included, is left as it is.
                existing.Value.LastModified = order.LastModified;
                existing.Value.VehicleId = order.VehicleId;
                
                var updateResult = await _dmsRepository.DmsOrderRepository
                    .UpdateAsync(existing.Value, keepLastModified: true);

                if (updateResult.IsError)
                {
                    _logger.LogError(
                        "Failed to update order '{orderId}': {error}",
                        order.Id,
                        updateResult.FirstError.Description);
                }
                else if (_dmsConnector != null)
                {
                    // One UpdateAwnOrder call is made per position key of the stored order,
                    // awaited in turn, and the results are not checked. An order with no positions
                    // triggers no call.
                    foreach (var positionId in existing.Value.Positions.Keys)
                    {
                        await _dmsConnector.UpdateAwnOrder(order.Id, positionId);
                    }
                }
            }
            else
            {
                var newOrder = OrderMapping.FromCloudResponse(order);
                var createResult = await _dmsRepository.DmsOrderRepository
                    .CreateAsync(newOrder, keepLastModified: true);

                if (createResult.IsError)
                {
                    _logger.LogError(
                        "Failed to create order '{orderId}': {error}",
                        order.Id,
                        createResult.FirstError.Description);
                }
                else if (_dmsConnector != null)
                {
                    // A newly created order is announced once, with position 0.
                    await _dmsConnector.UpdateAwnOrder(order.Id, 0);
                }
            }
        }

        _logger.LogInformation("Completed order sync from Cloud DMS");
    }
#endregion

#region Cloud Reaction Handlers
    /// <summary>
    /// Fetches plaintext M2M data for the product named in the event's ChangeId and hands the
    /// serialized inventory to the equipment connector. The connector check and the id check come
    /// before any cloud call, so bad input costs no request.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleM2MRetrievePlainAsync(CloudEvent notification)
    {
        if (_equipmentConnector == null)
        {
            _logger.LogError("EquipmentConnector not available for M2MRetrievePlain");
            return Error.Failure("General.Failure", "EquipmentConnector not available");
        }
        
        var productId = notification.ChangeId;
        // A null, empty or whitespace-only ChangeId is rejected as a Validation error.
        if (string.IsNullOrWhiteSpace(productId))
        {
            _logger.LogWarning("M2MRetrievePlain without product id");
            return Error.Validation("General.Validation", "Product id required");
        }

        var result = await GetM2MPlainTextFromCloudAsync(productId);
        if (result.IsError)
        {
            _logger.LogError("Failed to fetch plaintext M2M data for {id}: {error}",
                productId, result.FirstError.Description);
            return result.FirstError;
        }
        
        string plainText;
        try
        {
            // Wrapping Inventory in an anonymous object produces JSON with a single top-level
            // property, which _options may rename. Only JsonException is caught; any other
            // exception from serialization propagates.
            plainText = JsonSerializer.Serialize(new { result.Value.Inventory }, _options);
            
        }
        catch (JsonException)
        {
            _logger.LogError("Failed to serialize M2M data for {id}", productId);
            return Error.Failure("General.Failure", "Failed to serialize M2M data");
        }

        var sendResult = await _equipmentConnector.ProcessM2MPlainTextData(productId, plainText);
        if (sendResult.IsError)
        {
            _logger.LogError("Failed to process plaintext M2M data for {id}: {error}",
                productId, sendResult.FirstError.Description);
        }

        // The connector's result is returned as it is, so a processing failure reaches the caller
        // after it has been logged.
        return sendResult;
    }

    /// <summary>
    /// Fetches the already encrypted M2M payload for the product in ChangeId. It forwards the
    /// encrypted session key and the data unchanged to the equipment connector, with no decryption
    /// or re-encoding done here.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleM2MRetrieveEncryptedAsync(CloudEvent notification)
    {
        if (_equipmentConnector == null)
        {
            _logger.LogError("EquipmentConnector not available for M2MRetrieveEncrypted");
            return Error.Failure("General.Failure", "EquipmentConnector not available");
        }
        
        var productId = notification.ChangeId;
        if (string.IsNullOrWhiteSpace(productId))
        {
            _logger.LogWarning("M2MRetrieveEncrypted without product id");
            return Error.Validation("General.Validation", "Product id required");
        }

        var result = await GetM2MEncryptedFromCloudAsync(productId);
        if (result.IsError)
        {
            _logger.LogError("Failed to fetch encrypted M2M data for {id}: {error}",
                productId, result.FirstError.Description);
            return result.FirstError;
        }

        var secretKeyString = result.Value.EncryptedSessionKey;
        var encryptedData = result.Value.Data;

        var sendResult = await _equipmentConnector.SendM2MAlreadyEncryptedData(productId, secretKeyString, encryptedData);
        if (sendResult.IsError)
        {
            _logger.LogError("Failed to forward encrypted M2M data for {id}: {error}",
                productId, sendResult.FirstError.Description);
        }

        return sendResult;
    }

    /// <summary>
    /// Asks the equipment connector for its location trigger info, maps it to a response and then
    /// to a cloud request, and PUTs it to the fixed location path. Each stage returns its first
    /// error, so a failure in reading, mapping or pushing stops the chain there.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleM2MProvideNetmanLocationAsync()
    {
        if (_equipmentConnector == null)
        {
            _logger.LogError("EquipmentConnector not available for M2MProvideNetmanLocation");
            return Error.Failure("General.Failure", "EquipmentConnector not available");
        }

        var locationTriggerInfo = await _equipmentConnector.GetNetmanLocationTriggerInfo();
        if (locationTriggerInfo.IsError)
        {
            _logger.LogError("Failed to get NETMAN location trigger info: {error}", 
                locationTriggerInfo.FirstError.Description);
            return locationTriggerInfo.FirstError;
        }

        // The mapping step returns ErrorOr and can fail on its own, separately from the connector
        // read. Its error is logged as a parse failure.
        var mappingResult = M2MLocationTriggerMapping.ToLocationTriggerResponse(locationTriggerInfo.Value);
        if (mappingResult.IsError)
        {
            _logger.LogError("Failed to parse NETMAN location trigger info: {error}",
                mappingResult.FirstError.Description);
            return mappingResult.FirstError;
        }

        var cloudRequest = new CloudM2MLocationRequest
        {
            Id = "NGIE_M2MIV",
            LocationTrigger = M2MLocationTriggerMapping.ToCloudRequest(mappingResult.Value)
        };

        // The PUT result becomes the handler's result, so a failed push is both logged and
        // returned.
        var cloudResult = await PutAsync(new CloudPutAction("brimerio/m2m/location", cloudRequest));
        
        if (cloudResult.IsError)
        {
            _logger.LogError("Failed to push location to cloud equipment: {error}",
                cloudResult.FirstError.Description);
        }

        return cloudResult;
    }

    /// <summary>
    /// Pushes locally stored M2M data records to the cloud, either every record or only those of
    /// one product. Any exception, including one from the repository, is turned into a Failure
    /// error.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleM2MUpdateDataAsync(CloudEvent notification)
    {
        var changedProductId = notification.ChangeId;

        try
        {
            // A null or empty ChangeId, or the wildcard "*", selects all records. A
            // whitespace-only id such as " " does not match and is looked up as a product id.
            if (string.IsNullOrEmpty(changedProductId) || changedProductId == "*")
            {
                var allData = (await _dmsRepository.DmsM2MDataRepository.GetAsync()).ToList();

                foreach (var record in allData)
                {
                    // In the all-records branch the cloud request is built inline from four
                    // fields, while the single-product branch uses M2MDataMapping. Changing one of
                    // these does not change the other.
                    var cloudRequest = new CloudM2MDataRequest
                    {
                        Id = record.M2MId,
                        EncryptedSessionKey = record.EncryptedSessionKey,
                        Data = record.Data,
                        LastModified = record.LastModified
                    };

                    var result = await PutAsync(
                        new CloudPutAction(cloudRequest));

                    // A failed push for one record is only logged as a warning. The loop goes on,
                    // and the branch still returns success.
                    if (result.IsError)
                        _logger.LogWarning("Failed to push M2M data for {id}: {error}",
                            record.M2MId, result.FirstError.Description);
                }

                _logger.LogDebug("Pushed {count} M2M data records to Cloud-DMS", allData.Count);
                return Result.Success;
            }

            var dataResult = await _dmsRepository.DmsM2MDataRepository.GetByM2MIdAsync(changedProductId);
            var dataList = dataResult.ToList();

            // An unknown product yields NotFound. For example, ChangeId "P1" with no stored rows
            // returns NotFound and makes no PUT call.
            if (dataList.Count == 0)
            {
                _logger.LogDebug("No M2M data for product {productId}", changedProductId);
                return Error.NotFound("General.NotFound", $"No M2M data for product '{changedProductId}'");
            }

            foreach (var record in dataList)
            {
                var result = await PutAsync(
                    new CloudPutAction(
                        M2MDataMapping.ToCloudRequest(record)));

                if (result.IsError)
                {
                    _logger.LogWarning("Failed to push M2M data for {id}: {error}",
                        record.M2MId, result.FirstError.Description);
                }
            }

            _logger.LogDebug("Pushed {count} M2M data records for {productId} to Cloud-DMS",
                dataList.Count, changedProductId);

            return Result.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to handle M2MUpdateData: {error}", ex.Message);
            return Error.Failure("General.Failure", ex.Message);
        }
    }

    /// <summary>
    /// Pushes only the newest stored M2M record for the product in ChangeId to a per-product
    /// "latest" path. An empty id is a Validation error, and a missing record passes on the
    /// repository's error.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleM2MUpdateDataLatestAsync(CloudEvent notification)
    {
        var productId = notification.ChangeId;
        if (string.IsNullOrWhiteSpace(productId))
        {
            _logger.LogWarning("M2MUpdateDataLatest without product id");
            return Error.Validation("General.Validation", "Product id required");
        }

        var latestResult = await _dmsRepository.DmsM2MDataRepository.GetLatestByM2MIdAsync(productId);
        if (latestResult.IsError)
        {
            _logger.LogDebug("No latest M2M data for product {productId}: {error}",
                productId, latestResult.FirstError.Description);
            return latestResult.FirstError;
        }

        // The product id is placed directly into the path. For example, "P1" gives
        // "brimerio/m2m/data/P1/latest".
        var cloudAction = $"brimerio/m2m/data/{productId}/latest";
        
        var result = await PutAsync(
            new CloudPutAction(
                cloudAction,
                M2MDataMapping.ToCloudRequest(latestResult.Value)));

        if (result.IsError)
        {
            _logger.LogError("Failed to push latest M2M data for {productId}: {error}",
                productId, result.FirstError.Description);
        }

        return result;
    }

    /// <summary>
    /// Asks the DMS connector whether the private key is present and reports the answer to the
    /// cloud. The report is sent whether or not the check succeeds, and only a failed PUT makes the
    /// handler return an error.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleM2MCheckPrivateKeyAsync()
    {
        if (_dmsConnector == null)
        {
            _logger.LogError("DmsConnector not available for M2MCheckPrivateKey");
            return Error.Failure("General.Failure", "DmsConnector not available");
        }

        var secretKeyResult = await _dmsConnector.HasNetmanPrivateKey();

        // Any error from the check counts as "key absent". In that case Exists is false and
        // LastModified is left at the type's default value.
        var cloudRequest = new CloudM2MKeyCheckRequest
        {
            Id = "NGIPK__M2M",
            LastModified = secretKeyResult.IsError ? default : secretKeyResult.Value.LastModified,
            Exists = !secretKeyResult.IsError
        };

        var cloudResult = await PutAsync(new CloudPutAction("brimerio/m2m/keys/private", cloudRequest));

        if (cloudResult.IsError)
        {
            _logger.LogError("Failed to push private key check result to Cloud-DMS: {error}", 
                cloudResult.FirstError.Description);
        }

        return cloudResult;
    }

    /// <summary>
    /// Fetches the private key PEM from the cloud and passes it to the DMS connector for storage.
    /// Errors from the fetch, an empty PEM and connector errors are each returned as the handler's
    /// result.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleM2MInitPrivateKeyAsync()
    {
        if (_dmsConnector == null)
        {
            _logger.LogError("DmsConnector not available for M2MInitPrivateKey");
            return Error.Failure("General.Failure", "DmsConnector not available");
        }

        var privateKeyResult = await GetM2MPrivateKeyFromCloudAsync();

        if (privateKeyResult.IsError)
        {
            _logger.LogError("Failed to fetch private key from Cloud-DMS: {error}",
                privateKeyResult.FirstError.Description);
            return privateKeyResult.FirstError;
        }

        var privateKeyPem = privateKeyResult.Value.Pem;
        // A null, empty or whitespace-only PEM is rejected before the connector is called, so
        // nothing is sent to it.
        if (string.IsNullOrWhiteSpace(privateKeyPem))
        {
            _logger.LogWarning("Empty private key PEM received from Cloud-DMS");
            return Error.Validation("General.Validation", "Empty private key");
        }

        var sendResult = await _dmsConnector.SendNetmanPrivateKey(privateKeyPem);

        if (sendResult.IsError)
        {
            _logger.LogError("Failed to store private key on NETMAN: {error}",
                sendResult.FirstError.Description);
            return sendResult.FirstError;
        }

        _logger.LogInformation("NETMAN private key initialized from Cloud-DMS");
        return Result.Success;
    }

    /// <summary>
    /// Reads the M2M public key and its timestamp from the DMS connector and PUTs them to the
    /// cloud's public key path. This is the reverse of the private key flow, which goes from the
    /// cloud to the connector.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleM2MGetPublicKeyAsync()
    {
        if (_dmsConnector == null)
        {
            _logger.LogError("DmsConnector not available for M2MGetPublicKey");
            return Error.Failure("General.Failure", "DmsConnector not available");
        }

        var m2mPublicKeyResult = await _dmsConnector.GetM2MPublicKey();

        if (m2mPublicKeyResult.IsError)
        {
            _logger.LogError("Failed to get M2M public key from NETMAN: {error}", 
                m2mPublicKeyResult.FirstError.Description);
            return m2mPublicKeyResult.FirstError;
        }

        // Both the PEM and its LastModified value come from the connector result, so the cloud
        // receives the connector's own timestamp.
        var cloudRequest = new CloudM2MKeyRequest
        {
            Id = "NETMNKTM2M",
            Pem = m2mPublicKeyResult.Value.PublicKeyPem,
            LastModified = m2mPublicKeyResult.Value.LastModified
        };

        var cloudResult = await PutAsync(new CloudPutAction("brimerio/m2m/keys/public", cloudRequest));

        if (cloudResult.IsError)
        {
            _logger.LogError("Failed to push public key to Cloud-DMS: {error}",
                cloudResult.FirstError.Description);
        }

        return cloudResult;
    }
    #endregion
}
