using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using BRIMERIO.Application.Interfaces.Platform;

namespace BRIMERIO.Platform.Windows;

/// <summary>
/// Windows: service mode keeps everything under %ProgramData%\BRIMERIO and uses the machine's
/// certificate store; user mode uses %LocalAppData%\BRIMERIO and the user's store. Users log on
/// through LogonUser; credentials go to the Windows Credential Manager.
/// </summary>
[SupportedOSPlatform("windows")]
public class PlatformWindows : ISystemPlatform
{
    private const int Logon32LogonNetwork = 3;
    private const int Logon32ProviderDefault = 0;
    private const int TokenLinkedToken = 19;

    public PlatformWindows(bool userMode)
    {
        UserMode = userMode;
        var root = Path.Combine(Environment.GetFolderPath(userMode ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.CommonApplicationData), "BRIMERIO");
        AppDirectory = root;
        DataDirectory = Path.Combine(root, "data");
        LogDirectory = Path.Combine(root, "logs");
        ResultsDirectoryDms = Path.Combine(DataDirectory, "results", "dms");
        ResultsDirectoryEquipment = Path.Combine(DataDirectory, "results", "equipment");
        ResultsDirectoryHistory = Path.Combine(DataDirectory, "results", "history");
        // LiteDB names its rebuild backups <name>-backup.data, which the repositories' cleanups match.
        DmsDataFile = Path.Combine(DataDirectory, "brimerio.dms.data");
        EquipmentDataFile = Path.Combine(DataDirectory, "brimerio.equipment.data");
        LprDataFile = Path.Combine(DataDirectory, "brimerio.lpr.data");
        SettingsFile = Path.Combine(AppDirectory, "brimerio.settings");
        StoreLocation = userMode ? StoreLocation.CurrentUser : StoreLocation.LocalMachine;
    }

    public PlatformType Platform => PlatformType.Windows;
    public string HostName => Dns.GetHostName();
    public string DnsSuffix => IPGlobalProperties.GetIPGlobalProperties().DomainName ?? string.Empty;

    public string PrimaryIpAddress => NetworkInterface.GetAllNetworkInterfaces()
        .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
        .SelectMany(n => n.GetIPProperties().UnicastAddresses)
        .Select(a => a.Address)
        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? string.Empty;

    public bool UserMode { get; }
    public string AppDirectory { get; }
    public string DataDirectory { get; }
    public string LogDirectory { get; }
    public string ResultsDirectoryDms { get; }
    public string ResultsDirectoryEquipment { get; }
    public string ResultsDirectoryHistory { get; }
    public string DmsDataFile { get; set; }
    public string EquipmentDataFile { get; set; }
    public string LprDataFile { get; set; }
    public string SettingsFile { get; set; }
    public StoreLocation StoreLocation { get; set; }
    public ICredentialManager CredentialManager { get; } = new WindowsCredentialManager();

    /// <summary>
    /// "DOMAIN\user" or "user@domain" log on to that domain, a bare name to this machine. The token
    /// must go to FreeUserToken. Windows asks for no one-time code here.
    /// </summary>
    public Task<LoginResult> AuthenticateUserAsync(string user, string password, string oneTimeCode, out nint token)
    {
        var domain = ".";
        var parts = user.Split('\\', 2);
        if (parts.Length == 2)
        {
            domain = parts[0];
            user = parts[1];
        }
        else if (user.Contains('@'))
        {
            domain = null!;
        }

        return Task.FromResult(LogonUser(user, domain, password, Logon32LogonNetwork, Logon32ProviderDefault, out token)
            ? LoginResult.Success
            : LoginResult.Failed);
    }

    public void FreeUserToken(nint token)
    {
        if (token != 0)
        {
            CloseHandle(token);
        }
    }

    public string GetFriendlyOsName() => RuntimeInformation.OSDescription;

    public string GetRunTimeInfo() =>
        $"{Platform} {RuntimeInformation.FrameworkDescription} {RuntimeInformation.RuntimeIdentifier}{(UserMode ? " (user mode)" : string.Empty)}";

    /// <summary>
    /// Member of the Administrators group, also when UAC hands out the filtered token and the full
    /// one is only linked to it.
    /// </summary>
    public bool IsAdminUser(string user, nint token)
    {
        if (token == 0)
        {
            return false;
        }

        using var identity = new WindowsIdentity(token);
        if (new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator))
        {
            return true;
        }

        if (!GetTokenInformation(token, TokenLinkedToken, out var linkedToken, IntPtr.Size, out _))
        {
            return false;
        }

        try
        {
            using var linkedIdentity = new WindowsIdentity(linkedToken);
            return new WindowsPrincipal(linkedIdentity).IsInRole(WindowsBuiltInRole.Administrator);
        }
        finally
        {
            CloseHandle(linkedToken);
        }
    }

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out nint token);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool GetTokenInformation(nint token, int tokenInformationClass, out nint tokenInformation, int length, out int returnLength);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CloseHandle(nint handle);
}
