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
    CloudAlreadyExists,
    HotLineNotValid,
    PrivacyPolicyNotValid,
    LicenseNotValid,
    LicenseServerNotReachable,
    UnsupportedConfiguration,
    DeviceInfoNotValid,
    NotificationNotWorking,
    ReportFailed,
    Ok = Healthy,
    CloudEndpointNotHealthy = Unhealthy,
    NotCloudHealthy = Unhealthy,
    LoginFailed = AuthenticationFailed,
    AlreadyExists = CloudAlreadyExists,
    HotlineNotValid = HotLineNotValid,
    LicenceNotValid = LicenseNotValid,
    // the cloud service's health states and the check's invalid url, under the names the status
    // grid reads: no answer to the health check, an unhealthy cloud, an unsupported mode/data
    Outdated = NoResponse,
    PermanentlyUnavailable = Unhealthy,
    WrongConfig = UnsupportedConfiguration,
    UrlNotValid = UrlRequired
}
