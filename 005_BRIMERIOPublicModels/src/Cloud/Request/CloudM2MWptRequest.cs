/*
 * Holds one point as Lat and Lon doubles, both zero until set.
 */
namespace BRIMERIO.PublicModels.Cloud.Request;

public class CloudM2MWptRequest
{
    public double Lat { get; set; }
    public double Lon { get; set; }
}
