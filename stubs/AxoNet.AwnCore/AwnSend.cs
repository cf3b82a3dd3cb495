// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): one NETMAN message with its header
// (who and when), its reference (what it is about) and its payload, written from its callers.

using AxoNet.AwnCore.Interfaces;

namespace AxoNet.AwnCore;

public class AwnSend : IAwnSend
{
    public IAwnHeader Header { get; set; } = new AwnHeader();
    public IAwnReference Reference { get; set; } = new AwnReference();
    public AwnOperation Operation { get; set; } = AwnOperation.OprNop;
    public int Pos { get; set; }
    public string Result { get; set; } = string.Empty;
    public IAwnPayload Data { get; set; } = new AwnData();

    /// <summary>A copy that shares no object with this message (the payload is copied too).</summary>
    internal static AwnSend CopyOf(IAwnSend send) => new()
    {
        Header = new AwnHeader
        {
            DId = send.Header.DId, DLoc = send.Header.DLoc, Time = send.Header.Time,
            Version = send.Header.Version, Id = send.Header.Id
        },
        Reference = new AwnReference
        {
            Id = send.Reference.Id, Order = send.Reference.Order, LicensePlate = send.Reference.LicensePlate,
            VehicleIdentificationNumber = send.Reference.VehicleIdentificationNumber,
            KbaNumber = send.Reference.KbaNumber, CustomerNumber = send.Reference.CustomerNumber,
            M2mProductId = send.Reference.M2mProductId
        },
        Operation = send.Operation,
        Pos = send.Pos,
        Result = send.Result,
        Data = send.Data is AwnPayload payload ? payload.Copy() : send.Data
    };
}

public class AwnHeader : IAwnHeader
{
    public string DId { get; set; } = string.Empty;
    public string DLoc { get; set; } = string.Empty;
    public AwnDateTime Time { get; set; } = AwnDateTime.NotUsed;
    public string Version { get; set; } = string.Empty;
    public AwnHeaderId Id { get; set; }
}

public class AwnReference : IAwnReference
{
    public AwnReferenceId Id { get; set; }
    public string Order { get; set; } = string.Empty;
    public string LicensePlate { get; set; } = string.Empty;
    public string VehicleIdentificationNumber { get; set; } = string.Empty;
    public string KbaNumber { get; set; } = string.Empty;
    public string CustomerNumber { get; set; } = string.Empty;
    public string? M2mProductId { get; set; }

    /// <summary>The reference id and the order and vehicle fields it carries, in one line for the logs.</summary>
    public override string ToString() =>
        $"{Id} order '{Order}', plate '{LicensePlate}', VIN '{VehicleIdentificationNumber}', KBA '{KbaNumber}', customer '{CustomerNumber}'";

    /// <summary>Sets the id and the key field that goes with it: the order number for orders, the
    /// licence plate for vehicles and attributes, the VIN for setpoints, else the order field.</summary>
    public void SetIdAndReference(AwnReferenceId id, string reference)
    {
        Id = id;
        switch (id)
        {
            case AwnReferenceId.RefVehicleId or AwnReferenceId.Attribute:
                LicensePlate = reference;
                break;
            case AwnReferenceId.RefSetpoint:
                VehicleIdentificationNumber = reference;
                break;
            default:
                Order = reference;
                break;
        }
    }
}
