using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using BRIMERIO.Application.Interfaces.Platform;

namespace BRIMERIO.Platform.Linux;

/// <summary>
/// Linux: service mode keeps settings in /etc/brimerio, data in /var/lib/brimerio and logs in
/// /var/log/brimerio; user mode keeps all of it in brimerio under $XDG_DATA_HOME (else
/// ~/.local/share). Users are checked against /etc/passwd, /etc/group and /etc/shadow (reading the
/// shadow file needs root).
/// </summary>
[UnsupportedOSPlatform("windows")]
public class PlatformLinux : ISystemPlatform
{
  private static readonly object CryptLock = new();
  private readonly string _passwdFile;
  private readonly string _groupFile;
  private readonly string _shadowFile;
  private ICredentialManager? _credentialManager;

  public PlatformLinux(bool userMode) : this(userMode, "/etc/passwd", "/etc/group", "/etc/shadow")
  {
  }

  internal PlatformLinux(bool userMode, string passwdFile, string groupFile, string shadowFile)
  {
    UserMode = userMode;
    _passwdFile = passwdFile;
    _groupFile = groupFile;
    _shadowFile = shadowFile;

    if (userMode)
    {
      var home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "brimerio");
      SetDirectories(home, Path.Combine(home, "data"), Path.Combine(home, "logs"));
    }
    else
    {
      SetDirectories("/etc/brimerio", "/var/lib/brimerio", "/var/log/brimerio");
    }
  }

  /// <summary>
  /// Members of these groups (and root) are administrators.
  /// </summary>
  protected virtual string[] AdminGroups => ["sudo", "wheel", "admin"];

  public virtual PlatformType Platform => PlatformType.Linux;
  public string HostName => Dns.GetHostName();
  public string DnsSuffix => IPGlobalProperties.GetIPGlobalProperties().DomainName ?? string.Empty;

  public string PrimaryIpAddress => NetworkInterface.GetAllNetworkInterfaces()
    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
    .Select(a => a.Address)
    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? string.Empty;

  public bool UserMode { get; }
  public string AppDirectory { get; private set; } = string.Empty;
  public string DataDirectory { get; private set; } = string.Empty;
  public string LogDirectory { get; private set; } = string.Empty;
  public string ResultsDirectoryDms { get; private set; } = string.Empty;
  public string ResultsDirectoryEquipment { get; private set; } = string.Empty;
  public string ResultsDirectoryHistory { get; private set; } = string.Empty;
  public string DmsDataFile { get; set; } = string.Empty;
  public string EquipmentDataFile { get; set; } = string.Empty;
  public string LprDataFile { get; set; } = string.Empty;
  public string SettingsFile { get; set; } = string.Empty;

  /// <summary>
  /// .NET on Linux can only add certificates to the current user's store.
  /// </summary>
  public StoreLocation StoreLocation { get; set; } = StoreLocation.CurrentUser;

  public ICredentialManager CredentialManager => _credentialManager ??= new FileCredentialManager(Path.Combine(AppDirectory, "brimerio.credentials"));

  protected void SetDirectories(string appDirectory, string dataDirectory, string logDirectory)
  {
    AppDirectory = appDirectory;
    DataDirectory = dataDirectory;
    LogDirectory = logDirectory;
    ResultsDirectoryDms = Path.Combine(dataDirectory, "results", "dms");
    ResultsDirectoryEquipment = Path.Combine(dataDirectory, "results", "equipment");
    ResultsDirectoryHistory = Path.Combine(dataDirectory, "results", "history");
    // LiteDB names its rebuild backups <name>-backup.data, which the repositories' cleanups match.
    DmsDataFile = Path.Combine(dataDirectory, "brimerio.dms.data");
    EquipmentDataFile = Path.Combine(dataDirectory, "brimerio.equipment.data");
    LprDataFile = Path.Combine(dataDirectory, "brimerio.lpr.data");
    SettingsFile = Path.Combine(appDirectory, "brimerio.settings");
  }

  /// <summary>
  /// Checks the password against the user's hash in the shadow file; there is no one-time code on
  /// Linux and no token (always 0).
  /// </summary>
  public Task<LoginResult> AuthenticateUserAsync(string user, string password, string oneTimeCode, out nint token)
  {
    token = 0;
    // A locked account ("!" or "*" in front of the hash) or one without a password never matches.
    var hash = File.Exists(_shadowFile)
      ? File.ReadLines(_shadowFile).Select(l => l.Split(':')).FirstOrDefault(f => f.Length > 1 && f[0] == user)?[1]
      : null;
    if (hash is null || !hash.StartsWith('$'))
    {
      return Task.FromResult(LoginResult.Failed);
    }

    string? computed;
    lock (CryptLock)
    {
      computed = Marshal.PtrToStringAnsi(crypt(password, hash));
    }

    return Task.FromResult(computed == hash ? LoginResult.Success : LoginResult.Failed);
  }

  public void FreeUserToken(nint token)
  {
  }

  public string GetFriendlyOsName()
  {
    const string osRelease = "/etc/os-release";
    var prettyName = File.Exists(osRelease)
      ? File.ReadLines(osRelease).FirstOrDefault(l => l.StartsWith("PRETTY_NAME="))?["PRETTY_NAME=".Length..].Trim('"')
      : null;
    return prettyName ?? RuntimeInformation.OSDescription;
  }

  public string GetRunTimeInfo() =>
    $"{Platform} {RuntimeInformation.FrameworkDescription} {RuntimeInformation.RuntimeIdentifier}{(UserMode ? " (user mode)" : string.Empty)}";

  /// <summary>
  /// Root, or a member (primary or supplementary) of one of the admin groups.
  /// </summary>
  public bool IsAdminUser(string user, nint token)
  {
    var passwd = File.ReadLines(_passwdFile).Select(l => new PasswdParser(l)).FirstOrDefault(p => p.IsValid && p.UserName == user);
    if (passwd is null)
    {
      return false;
    }

    foreach (var group in File.ReadLines(_groupFile).Select(l => new GroupParser(l)).Where(g => g.IsValid))
    {
      if (group.GroupId == passwd.GroupId || group.GroupMembers.Contains(user))
      {
        passwd.Groups.Add(group.GroupName);
      }
    }

    return passwd.UserId == 0 || passwd.Groups.Overlaps(AdminGroups);
  }

  [DllImport("libcrypt.so.1", CharSet = CharSet.Ansi)]
  private static extern nint crypt(string key, string salt);
}
