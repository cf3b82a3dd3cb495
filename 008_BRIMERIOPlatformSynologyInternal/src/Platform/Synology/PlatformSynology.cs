using BRIMERIO.Application.Interfaces.Platform;
using System.Runtime.Versioning;
using BRIMERIO.Platform.Linux;

namespace BRIMERIO.Platform.Synology;

/// <summary>
/// Synology DSM: a Linux whose package keeps settings, data and logs in the package's var
/// directory (SYNOPKG_PKGVAR, set by DSM for the package) and whose administrators are the
/// members of the "administrators" group.
/// </summary>
[UnsupportedOSPlatform("windows")]
public class PlatformSynology : PlatformLinux
{
  public PlatformSynology(bool userMode) : base(userMode)
  {
    var packageVar = Environment.GetEnvironmentVariable("SYNOPKG_PKGVAR") ?? "/var/packages/BRIMERIO/var";
    SetDirectories(packageVar, Path.Combine(packageVar, "data"), Path.Combine(packageVar, "logs"));
  }

  protected override string[] AdminGroups => ["administrators"];

  public override PlatformType Platform => PlatformType.Synology;
}
