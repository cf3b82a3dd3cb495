/*
 * Groups the DMS stores behind one object, with saving to a data file and closing for the whole
 * set.
 */
namespace BRIMERIO.Application.PluginInterfaces.Repository.Dms;

public interface IDmsRepository : IRepository
{
    IDmsLoginRepository DmsLoginRepository { get; }
    IDmsOrderRepository DmsOrderRepository { get; }
    IDmsOwnerRepository DmsOwnerRepository { get; }
    IDmsResultRepository DmsResultRepository { get; }
    IDmsSetpointRepository DmsSetpointRepository { get; }
    IDmsVehicleRepository DmsVehicleRepository { get; }
    /// <summary>
    /// Unknown orders and vehicles reuse the order and vehicle interfaces but are exposed as
    /// separate stores from the known ones.
    /// </summary>
    IDmsOrderRepository DmsUnknownOrderRepository { get; }
    IDmsVehicleRepository DmsUnknownVehicleRepository { get; }
    IDmsM2MDataRepository DmsM2MDataRepository { get; }

    void SaveToDisk(string dataFile);
    void Close();
}
