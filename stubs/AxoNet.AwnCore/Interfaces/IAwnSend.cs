// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): one NETMAN message, written from its callers.

namespace AxoNet.AwnCore.Interfaces;

public interface IAwnSend
{
    IAwnHeader Header { get; set; }
    IAwnReference Reference { get; set; }
    AwnOperation Operation { get; set; }
    int Pos { get; set; }
    string Result { get; set; }
    IAwnPayload Data { get; set; }
}

public interface IAwnHeader
{
    string DId { get; set; }
    string DLoc { get; set; }
    AwnDateTime Time { get; set; }
    string Version { get; set; }
    AwnHeaderId Id { get; set; }
}

public interface IAwnReference
{
    AwnReferenceId Id { get; set; }
    string Order { get; set; }
    string LicensePlate { get; set; }
    string VehicleIdentificationNumber { get; set; }
    string KbaNumber { get; set; }
    string CustomerNumber { get; set; }
    string? M2mProductId { get; set; }
    void SetIdAndReference(AwnReferenceId id, string reference);
}
