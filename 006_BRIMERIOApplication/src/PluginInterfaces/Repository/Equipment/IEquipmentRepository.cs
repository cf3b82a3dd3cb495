/*
 * Groups the equipment stores (login, owner, order, vehicle, setpoint) behind one object, with
 * saving to a data file and closing.
 */
namespace BRIMERIO.Application.PluginInterfaces.Repository.Equipment;

public interface IEquipmentRepository : IRepository
{
    IEquipmentLoginRepository EquipmentLoginRepository { get; }
    IEquipmentOwnerRepository EquipmentOwnerRepository { get; }
    IEquipmentOrderRepository EquipmentOrderRepository { get; }
    IEquipmentVehicleRepository EquipmentVehicleRepository { get; }
    /// <summary>
    /// Unlike the DMS group, this one has no result, unknown-order, unknown-vehicle or M2M store.
    /// </summary>
    IEquipmentSetpointRepository EquipmentSetpointRepository { get; }

    void SaveToDisk(string dataFile);
    void Close();
}
