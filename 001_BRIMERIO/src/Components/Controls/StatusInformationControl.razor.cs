/*
 * Shows a status panel: the addresses the app can be reached at, the OS and runtime, update
 * information from an update server, and whether all three backend connections are up.
 * OnInitializedAsync builds the state, computes the endpoint links, registers for
 * StateChangedEvent, fetches update info once and then evaluates the connections. Each later
 * StateChangedEvent reevaluates the connections and rebuilds the endpoint links on the renderer's
 * dispatcher. Dispose unregisters the subscriber.
 */
using System.Globalization;
using System.Net.Http.Json;

using Microsoft.AspNetCore.Components;

using MvvmGen.Events;

using BRIMERIO.Application.Events;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Helper;
using BRIMERIO.Model;
using BRIMERIO.Service;

namespace BRIMERIO.Components.Controls;

public partial class StatusInformationControl : IDisposable, IEventSubscriber<StateChangedEvent>
{
    private string m_NetmanUrl = null!;

    [Inject]
    private IEventAggregator EventAggregator { get; set; } = null!;

    [Inject]
    private ICyletorEquipmentConnector CyletorEquipmentConnector { get; set; } = null!;

    [Inject]
    private IEvbeRio EvbeRio { get; set; } = null!;

    [Inject]
    private ICertificateHelper CertificateHelper { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private ISystemPlatform SystemPlatform { get; set; } = null!;

    [Inject]
    private IRuntimeSettings Settings { get; set; } = null!;

    [Inject]
    private IConfiguration Configuration { get; set; } = null!;

    [Inject]
    private ILogger<StatusInformationControl> Logger { get; set; } = null!;

    [Inject]
    private CommonLocalizationService Localizer { get; set; } = null!;

    private string _endpointInfo = string.Empty;
    private string _platformInfo = string.Empty;
    /// <summary>
    /// A placeholder until OnInitializedAsync replaces it with one built from Settings.Version.
    /// </summary>
    private BrimerioState _state = new("1.2.3.4");

    public void Dispose()
    {
        Logger?.LogTrace("-");
        EventAggregator?.UnregisterSubscriber(this);
    }

    public void OnEvent(StateChangedEvent eventData)
    {
        UpdateState();
    }

    protected override async Task OnInitializedAsync()
    {
        _state = new BrimerioState(Settings.Version);
        _endpointInfo = GetEndpointInfo();
        // HTML markup: the OS name in bold, a line break, then the runtime info.
        _platformInfo = $"<strong>{SystemPlatform.GetFriendlyOsName()}</strong><br/>{SystemPlatform.GetRunTimeInfo()}";

        var baseUri = new Uri(NavigationManager.Uri);
        m_NetmanUrl = $"http://{baseUri.Host}:23231";

        EventAggregator.RegisterSubscriber(this);

        await GetUpdateInfo();
        UpdateState();
    }

    private string AsLink(string url)
    {
        return $"<a href=\"{url}\" target=\"_blank\">{url}</a>";
    }

    private string GetEndpointInfo()
    {
        var port = "23235";
        var scheme = "http";

        var certificateHostname = CertificateHelper.SelectedCertificateHostname;
        var idnMapping = new IdnMapping();
        // Converts the host name to its ASCII (IDN) form so it can be compared with the
        // certificate hostname and placed in URLs.
        var systemHostname = idnMapping.GetAscii(SystemPlatform.HostName);

        string? extendedUrl = null;
        string? certUrl = null;

        //if SSL is enabled and the current hostname is part of the SSL certificate use these settings
        if (Settings.SslEnabled && certificateHostname.Contains(systemHostname))
        {
            port = "23236";
            scheme = "https";
        }

        var hostHttpAddress = $"{scheme}://{systemHostname}:{port}";

        if (SystemPlatform.DnsSuffix.Length > 0)
        {
            extendedUrl = $"{scheme}://{systemHostname}.{SystemPlatform.DnsSuffix}:{port}";
        }

        // When SSL is on but the host is not covered by the certificate, the first two links stay
        // on http:23235, because they are already built. Only the extra certificate link uses
        // https:23236.
        if (Settings.SslEnabled && !certificateHostname.Contains(systemHostname))
        {
            port = "23236";
            scheme = "https";
            certUrl = $"{scheme}://{certificateHostname}:{port}";
        }

        // Links are joined with line breaks in this order: host, host with DNS suffix, certificate
        // host.
        var result = AsLink(hostHttpAddress);

        if (!string.IsNullOrEmpty(extendedUrl))
        {
            result = $"{result}<br/>{AsLink(extendedUrl)}";
        }

        if (!string.IsNullOrEmpty(certUrl))
        {
            result = $"{result}<br/>{AsLink(certUrl)}";
        }

        return result;
    }

    private async Task GetUpdateInfo()
    {
        try
        {
            // A new client for each call, disposed at the end. A missing UpdateServer:Url becomes
            // an empty string, which makes the Uri constructor throw into the catch below.
            using var http = new HttpClient();
            http.BaseAddress = new Uri(Configuration["UpdateServer:Url"] ?? string.Empty);
            var updateInfo = await http.GetFromJsonAsync<UpdateInfoModel>("netman++/netmanplusplus-update-info.json");
            _state.SetUpdateInfo(updateInfo);
        }
        catch (Exception ex)
        {
            // Any failure, whether a bad URL, the network or the JSON, is logged and the update
            // info is cleared to null.
            Logger.LogError("Infrastructure.GetUpdateInfo failed: {e}", ex);
            _state.SetUpdateInfo(null);
        }
    }

    /// <summary>
    /// Connection flags are read on the calling thread, which may be an event thread, while the
    /// state change and rerender are marshalled to the dispatcher.
    /// </summary>
    private async void UpdateState()
    {
        // Reports connected only when all three links are up: both EvbeRio connections and the
        // equipment connector.
        var allConnected = EvbeRio.DmsIsConnected && EvbeRio.ResultIsConnected && CyletorEquipmentConnector.EquipmentIsConnected;
        Logger.LogDebug("allConnected {c}", allConnected);
        await InvokeAsync(() =>
        {
            _state.SetState(allConnected, true, Settings.SslEnabled);
            // Rebuilt on every state change, so a change to SslEnabled or the selected certificate
            // shows on the next event.
            _endpointInfo = GetEndpointInfo();
            StateHasChanged();
        });
    }
}
