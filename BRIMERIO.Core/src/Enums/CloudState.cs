namespace BRIMERIO.Core.Enums;

/// <summary>
/// State of a configured cloud. The second name callers use for one state is an alias of the
/// first, so a state set under one name is read under the other.
/// </summary>
public enum CloudState
{
    Unknown,
    Initial,
    ValidationSuccess,
    Healthy,
    Unhealthy,
    NoResponse,
    AuthenticationFailed,
    UrlRequired,
    UrlNotValid,
    CloudAlreadyExists,
    HotLineNotValid,
    PrivacyPolicyNotValid,
    LicenseNotValid,
    LicenseServerNotReachable,
    UnsupportedConfiguration,
    DeviceInfoNotValid,
    NotificationNotWorking,
    ReportFailed,
    Outdated,
    PermanentlyUnavailable,
    WrongConfig,
    Ok = Healthy,
    CloudEndpointNotHealthy = Unhealthy,
    NotCloudHealthy = Unhealthy,
    LoginFailed = AuthenticationFailed,
    AlreadyExists = CloudAlreadyExists,
    HotlineNotValid = HotLineNotValid,
    LicenceNotValid = LicenseNotValid
}
