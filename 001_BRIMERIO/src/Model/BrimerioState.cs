using BRIMERIO.Resources;

namespace BRIMERIO.Model;

/// <summary>
/// What the status panel shows: the running version with its update state, and the NETMAN
/// connection, health and SSL state, each as a CSS class, an icon and a text.
/// </summary>
public class BrimerioState
{
    private const string SymbolOk = "bi bi-check-circle-fill";
    private const string SymbolFailed = "bi bi-x-circle-fill";
    private const string SymbolOff = "bi bi-dash-circle";

    private readonly string _version;

    public BrimerioState(string version)
    {
        _version = version;
    }

    /// <summary>
    /// Null until the update check has finished.
    /// </summary>
    public string? HtmlVersion { get; private set; }

    public string ConnectedStyle { get; private set; } = CssColors.Base;
    public string ConnectedSymbol { get; private set; } = string.Empty;
    public string ConnectedState { get; private set; } = string.Empty;

    public string HealthyStyle { get; private set; } = CssColors.Base;
    public string HealthySymbol { get; private set; } = string.Empty;
    public string HealthyState { get; private set; } = string.Empty;

    public string SslStyle { get; private set; } = CssColors.Base;
    public string SslSymbol { get; private set; } = string.Empty;
    public string SslState { get; private set; } = string.Empty;

    /// <summary>
    /// Null means the update server could not be asked. A newer version links to its download.
    /// </summary>
    public void SetUpdateInfo(UpdateInfoModel? updateInfo)
    {
        var running = $"{CommonResources.RunningVersion} <b>{_version}</b>";
        if (updateInfo is null)
        {
            HtmlVersion = $"{running} <span class=\"{CssColors.Warning}\">({CommonResources.CantAccessUpdateServer})</span>";
        }
        else if (Version.TryParse(updateInfo.Version, out var latest) && Version.TryParse(_version, out var current) && latest > current)
        {
            HtmlVersion = $"{running} <span class=\"{CssColors.Info}\">(<a href=\"{updateInfo.DownloadUrl}\" target=\"_blank\">{CommonResources.UpdateAvailable} {updateInfo.Version}</a>)</span>";
        }
        else
        {
            HtmlVersion = $"{running} <span class=\"{CssColors.Success}\">({CommonResources.UpToDate})</span>";
        }
    }

    public void SetState(bool connected, bool healthy, bool ssl)
    {
        ConnectedStyle = connected ? CssColors.Success : CssColors.Danger;
        ConnectedSymbol = connected ? SymbolOk : SymbolFailed;
        ConnectedState = connected ? CommonResources.Connected : CommonResources.Disconnected;

        HealthyStyle = healthy ? CssColors.Success : CssColors.Danger;
        HealthySymbol = healthy ? SymbolOk : SymbolFailed;
        HealthyState = healthy ? CommonResources.Healthy : CommonResources.UnHealthy;

        SslStyle = ssl ? CssColors.Success : CssColors.Base;
        SslSymbol = ssl ? SymbolOk : SymbolOff;
        SslState = ssl ? CommonResources.Active : CommonResources.Disabled;
    }
}
