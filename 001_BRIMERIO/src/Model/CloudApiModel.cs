/*
 * Holds one cloud connection's settings in a form the UI can show, and converts to and from
 * Core.Model.CloudApi. Setting Mode or Data recomputes ModeDescription, and setting State
 * recomputes the StatusIcon markup and the localized StatusInfo. The setters recompute only when
 * the value changes, so FromCloudApi forces both recomputations after copying the fields.
 */
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.Resources;
using System;

namespace BRIMERIO.Model;

public class CloudApiModel
{
    /// <summary>
    /// Backing fields let the setters compare old and new values and skip recomputing when nothing
    /// changed.
    /// </summary>
    private CloudData _data;
    private CloudMode _mode;
    private CloudState _state;

    public CloudApiModel()
    {
        // Each new instance gets a fresh GUID string as Id; FromCloudApi overwrites it with the
        // source's Id.
        Id = Guid.NewGuid().ToString();
        Mode = CloudMode.DmsOnly;
        Data = CloudData.AllData;
        State = CloudState.Unknown;
    }

    public CloudData Data
    {
        get => _data;
        set
        {
            if (_data != value)
            {
                _data = value;
                UpdateDescription();
            }
        }
    }
    public string Hotline { get; set; } = string.Empty;
    public string Id { get; set; }
    public string ModeDescription { get; private set; } = string.Empty;
    public CloudMode Mode
    {
        get => _mode;
        set
        {
            if (_mode != value)
            {
                _mode = value;
                UpdateDescription();
            }
        }
    }
    public string Name { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string PrivacyPolicy { get; set; } = string.Empty;
    public CloudState State
    {
        get => _state;
        set
        {
            if (_state != value)
            {
                _state = value;
                UpdateStatusIcon();
            }
        }
    }
    public string StatusIcon { get; private set; } = string.Empty;
    public string StatusInfo { get; private set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public string User { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string TaskList { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public DateTime LastReported { get; set; } = DateTime.MinValue;

    public static CloudApiModel FromCloudApi(Core.Model.CloudApi api)
    {
        CloudApiModel cloudApi = new()
        {
            Id = api.Id,
            Name = api.Name,
            Url = api.Url,
            User = api.User,
            Version = api.Version,
            PrivacyPolicy = api.PrivacyPolicy,
            Hotline = api.Hotline,
            Data = api.Data,
            Mode = api.Mode,
            State = api.State,
            TaskList = api.TaskList,
            Location = api.Location,
            LastReported = api.LastReported
        };

        // Needed because a copied value equal to the constructor's default, or to an enum's zero
        // value, never fires the change-checking setters, which would leave ModeDescription,
        // StatusIcon or StatusInfo empty. Password is not copied here, nor back in ToCloudApi.
        cloudApi.UpdateDescription();
        cloudApi.UpdateStatusIcon();

        return cloudApi;
    }

    /// <summary>
    /// Each assignment recomputes only its own derived text, so the order of the three does not
    /// change the result.
    /// </summary>
    public void Update(CloudMode mode, CloudData data, CloudState state)
    {
        Mode = mode;
        Data = data;
        State = state;
    }

    public Core.Model.CloudApi ToCloudApi() => new()
    {
        Id = Id,
        Url = Url,
        User = User,
        Mode = Mode,
        Data = Data,
        State = State,
        Hotline = Hotline,
        PrivacyPolicy = PrivacyPolicy,
        Version = Version,
        Name = Name,
        TaskList = TaskList,
        Location = Location,
        LastReported = LastReported
    };

    /// <summary>
    /// Maps State to localized status text; a value outside the listed cases shows its enum text
    /// wrapped in question marks, so an undefined value 99 gives "?99?".
    /// </summary>
    private string GetCloudState() => State switch
    {
        CloudState.Unknown => CommonResources.Unknown,
        CloudState.AuthenticationFailed => CommonResources.LoginFailed,
        CloudState.NoResponse => CommonResources.NoResponse,
        CloudState.UrlRequired => CommonResources.UrlRequired,
        CloudState.CloudAlreadyExists => CommonResources.CloudAlreadyExists,
        CloudState.Unhealthy => CommonResources.NotHealthy,
        CloudState.Healthy => CommonResources.CloudHealthy,
        CloudState.HotLineNotValid => CommonResources.HotLineNotValid,
        CloudState.PrivacyPolicyNotValid => CommonResources.PrivacyPolicyNotValid,
        CloudState.LicenseNotValid => CommonResources.LicenseNotValid,
        CloudState.UnsupportedConfiguration => CommonResources.UnsupportedConfiguration,
        CloudState.LicenseServerNotReachable => CommonResources.LicenseServerNotReachable,
        _ => "?" + State.ToString() + "?",
    };

    /// <summary>
    /// Mode DmsAndEquipment with Data OrderDataOnly gives the CloudDms text, then " [", the
    /// OrderData text and "]"; any other Mode falls to CloudEquipment, and any other Data falls to
    /// AllData.
    /// </summary>
    private void UpdateDescription()
    {
        ModeDescription = Mode switch
        {
            CloudMode.DmsOnly => CommonResources.OnlyExport,
            CloudMode.DmsAndEquipment => CommonResources.CloudDms,
            _ => CommonResources.CloudEquipment
        };

        string data = Data switch
        {
            CloudData.AllData => CommonResources.AllData,
            CloudData.OrderDataOnly => CommonResources.OrderData,
            CloudData.ResultDataOnly => CommonResources.ResultData,
            _ => CommonResources.AllData
        };

        ModeDescription = ModeDescription + " [" + data + "]";
    }

    private void UpdateStatusIcon()
    {
        // Healthy gets the green check icon markup, and every other state gets the red cross icon.
        StatusIcon = State == CloudState.Healthy
            ? "<i class=\"text-success bi bi-check-circle-fill\">"
            : "<i class=\"text-danger bi bi-x-circle-fill\">";

        StatusInfo = GetCloudState();
    }
}
