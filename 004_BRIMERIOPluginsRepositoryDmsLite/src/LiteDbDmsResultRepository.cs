/*
 * Stores unassigned measurement results per vehicle and merges new results into an existing record
 * instead of adding a second one. Records are matched by Id, license plate or VIN depending on the
 * operation. Only CreateAsync fills in missing reference fields, through UpdateReference.
 */
using ErrorOr;

using LiteDB;

using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public class LiteDbDmsResultRepository : LiteDbGenericRepository<UnassignedResultsModel>, IDmsResultRepository
{
    public LiteDbDmsResultRepository(LiteDatabase liteDatabase) : base(liteDatabase)
    {
        // LicensePlate is unique, so there is at most one record per plate; VIN values may repeat.
        Data.EnsureIndex(x => x.Id, true);
        Data.EnsureIndex(x => x.LicensePlate, true);
        Data.EnsureIndex(x => x.Vin, false);
    }

    public override Task<ErrorOr<Created>> CreateAsync(UnassignedResultsModel results, bool keepLastModified = false)
    {
        // An Id match wins; otherwise the incoming results are merged into the first record with
        // the same plate or the same non-empty VIN. Example: a stored AB-1 record with two results
        // plus an incoming AB-1 record with three leaves one record with five.
        var exists = Data.FindById(results.Id) ?? Data.FindOne(x => x.LicensePlate == results.LicensePlate || (x.Vin == results.Vin && x.Vin != "" && x.Vin != null));
        if (exists != null)
        {
            foreach (var result in results.Results)
            {
                exists.Results.Add(result);
            }

            // Fills only blank reference fields on the stored record before writing it back; the
            // incoming Id and plate are not stored.
            UpdateReference(results, exists);
            Data.Update(exists);
        }
        else
        {
            Data.Insert(results);
        }

        // Reports Created for both the insert and the merge case.
        return Task.FromResult<ErrorOr<Created>>(Result.Created);
    }

    public override Task<bool> ExistsAsync(string plateOrVin)
    {
        // True when the argument equals either the plate or the VIN of any record.
        return Task.FromResult(Data.Exists(x => x.LicensePlate == plateOrVin || x.Vin == plateOrVin));
    }

    public override Task<ErrorOr<Updated>> UpdateAsync(UnassignedResultsModel results, bool keepLastModified = false)
    {
        // Unlike CreateAsync, the record is found only by license plate, and its result list is
        // replaced rather than appended to; VIN, KBA number and order number stay unchanged.
        var exists = Data.FindOne(x => x.LicensePlate == results.LicensePlate);
        if (exists != null)
        {
            exists.Results.Clear();
            foreach (var result in results.Results)
            {
                exists.Results.Add(result);
            }

            Data.Update(exists);
        }
        else
        {
            return Task.FromResult<ErrorOr<Updated>>(Error.NotFound("General.NotFound",
                GetModelName(typeof(UnassignedResultsModel).ToString()) + " with id " + results.LicensePlate + " not found"));
        }

        return Task.FromResult<ErrorOr<Updated>>(Result.Updated);
    }

    public override Task<ErrorOr<Deleted>> DeleteByIdAsync(string plateOrVin)
    {
        // Deletes only the first record whose plate or VIN matches, removing it by its Id.
        var record = Data.FindOne(x => x.LicensePlate == plateOrVin || x.Vin == plateOrVin);
        if (record != null)
        {
            Data.Delete(record.Id);
        }
        else
        {
            return Task.FromResult<ErrorOr<Deleted>>(Error.NotFound("General.NotFound",
                GetModelName(typeof(UnassignedResultsModel).ToString()) + " with id " + plateOrVin + " not found"));
        }

        return Task.FromResult<ErrorOr<Deleted>>(Result.Deleted);
    }

    /// <summary>
    /// Copies VIN, KBA number and order number from the incoming model only where the stored value
    /// is null or empty; existing values are never overwritten.
    /// </summary>
    private static void UpdateReference(UnassignedResultsModel results, UnassignedResultsModel exists)
    {
        // update reference vin if not set
        if (string.IsNullOrEmpty(exists.Vin) && !string.IsNullOrEmpty(results.Vin))
        {
            exists.Vin = results.Vin;
        }

        // update reference kba if not set
        if (string.IsNullOrEmpty(exists.KbaNumber) && !string.IsNullOrEmpty(results.KbaNumber))
        {
            exists.KbaNumber = results.KbaNumber;
        }

        // update reference order number if not set
        if (string.IsNullOrEmpty(exists.OrderNumber) && !string.IsNullOrEmpty(results.OrderNumber))
        {
            exists.OrderNumber = results.OrderNumber;
        }
    }
}
