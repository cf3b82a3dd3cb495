using BRIMERIO.Application.Helper;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.UseCase;

/// <summary>
/// The services NETMAN lists, read through the DMS connector's configuration query. A given id or
/// location keeps only the services with exactly that ID or location.
/// </summary>
public class ServiceInformationHandler
{
    private readonly IEvbeRio _evbeRio;

    public ServiceInformationHandler(IEvbeRio evbeRio)
    {
        _evbeRio = evbeRio;
    }

    public bool IsConnectedToNetman => _evbeRio.DmsIsConnected;

    public async Task<IEnumerable<ActiveServiceResponse>> GetActiveServices(string? id, string? loc)
    {
        var config = await _evbeRio.GetConfig(allKnownServices: false);
        if (config == null)
        {
            return [];
        }

        return new ConfigParser().ParseActiveConfigIntoList(config)
            .Where(s => (id == null || s.ServiceId == id) && (loc == null || s.ServiceLocation == loc))
            .ToList();
    }

    public async Task<IEnumerable<KnownServiceResponse>> GetKnownServices(string? id, string? loc)
    {
        var config = await _evbeRio.GetConfig(allKnownServices: true);
        if (config == null)
        {
            return [];
        }

        return new ConfigParser().ParseKnownConfigIntoList(config)
            .Where(s => (id == null || s.ServiceId == id) && (loc == null || s.ServiceLocation == loc))
            .ToList();
    }
}
