/*
 * Wraps the host operating system: host and network identity, the app, data, log and results
 * directories, data and settings file paths, the certificate store location, user login and admin
 * checks, and credential storage. AuthenticateUserAsync hands a native token out through its out
 * parameter, and callers pass that token to IsAdminUser and then to FreeUserToken.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace BRIMERIO.Application.Interfaces.Platform;

public interface ISystemPlatform
{
    PlatformType Platform { get; }
    string HostName { get; }
    string DnsSuffix { get; }
    string PrimaryIpAddress { get; }
    bool UserMode { get; }

    string AppDirectory { get; }
    string DataDirectory { get; }
    string LogDirectory { get; }
    string ResultsDirectoryDms { get; }
    string ResultsDirectoryEquipment { get; }
    string ResultsDirectoryHistory { get; }

    string DmsDataFile { get; set; }
    string EquipmentDataFile { get; protected set; }
    string LprDataFile { get; protected set; }
    string SettingsFile { get; protected set; }

    StoreLocation StoreLocation { get; set; }

    /// <summary>
    /// The returned LoginResult tells the caller whether login failed, succeeded, or still needs a
    /// one-time code.
    /// </summary>
    Task<LoginResult> AuthenticateUserAsync(string user, string password, string oneTimeCode, out nint token);
    void FreeUserToken(nint token);

    string GetFriendlyOsName();
    string GetRunTimeInfo();
    bool IsAdminUser(string user, nint token);
    ICredentialManager CredentialManager { get; }
}

public enum LoginResult
{
    Failed,
    TwoFactorRequired,
    Success
}
public enum PlatformType
{
    Windows,
    Linux,
    Synology,
    Mac
}
