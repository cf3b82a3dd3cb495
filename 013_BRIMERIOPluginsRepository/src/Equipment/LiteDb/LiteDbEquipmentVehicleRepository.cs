using ErrorOr;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

// Same class as LiteDbDmsVehicleRepository (folder 004), under the equipment name
public class LiteDbEquipmentVehicleRepository : LiteDbGenericRepository<VehicleModel>, IEquipmentVehicleRepository
{
    public LiteDbEquipmentVehicleRepository(LiteDatabase liteDatabase) : base(liteDatabase)
    {
    }

    public override Task<bool> ExistsAsync(string id)
    {
        if (Data.Exists(x => x.Id == id))
        {
            return Task.FromResult(true);
        }

        return Task.FromResult(Data.Exists(x => x.LicensePlate == id || x.Vin == id));
    }

    public override Task<ErrorOr<VehicleModel>> GetByIdAsync(string id)
    {
        var model = Data.FindById(id);
        if (model != null)
        {
            return Task.FromResult<ErrorOr<VehicleModel>>(model);
        }

        model = Data.FindOne(x => x.LicensePlate == id || x.Vin == id);
        if (model != null)
        {
            return Task.FromResult<ErrorOr<VehicleModel>>(model);
        }

        return Task.FromResult<ErrorOr<VehicleModel>>(
            Error.NotFound($"General.NotFound", $"{nameof(VehicleModel)} with id {id} not found"));
    }

    public Task<IEnumerable<VehicleModel>> GetByOwnerIdAsync(string ownerId)
    {
        return Task.FromResult(Data.Find(x => x.OwnerId == ownerId).ToArray().AsEnumerable());
    }
}
