namespace BRIMERIO.Core.Domain;

/// <summary>
/// All captures of one registration (licence plate). Id is the registration.
/// </summary>
public class LicensePlateRegistrationModel
{
    public string Id { get; set; } = string.Empty;
    public List<CaptureModel> Capture { get; set; } = [];
    public DateTime LastModified { get; set; }
}
