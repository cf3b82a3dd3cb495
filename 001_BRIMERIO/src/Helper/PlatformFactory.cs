/*
 * Picks the ISystemPlatform implementation for the running operating system. On Linux, a Synology
 * DSM host, detected by two fixed directories, gets the Synology platform, and user mode is
 * otherwise taken from the arguments or an environment variable. Only the args overload creates
 * the platform's directories. Unsupported systems and directory failures end the process with
 * Environment.FailFast.
 */
using System.Runtime;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Platform.Linux;
using BRIMERIO.Platform.Synology;
using BRIMERIO.Platform.Windows;

namespace BRIMERIO.Helper;

public static class PlatformFactory
{
    public static ISystemPlatform GetPlatform(string[] args)
    {
        ISystemPlatform? systemPlatform = null;

        if (OperatingSystem.IsWindows())
        {
            systemPlatform = new PlatformWindows(UserMode(args));
        }

        if (OperatingSystem.IsLinux())
        {
            if (IsSynologyDsm())
            {
                systemPlatform = new PlatformSynology(true);
            }
            else
            {
                systemPlatform = new PlatformLinux(UserMode(args));
            }
        }

        if (systemPlatform is not null)
        {
            InitDirs(systemPlatform);
            return systemPlatform;
        }

        // FailFast terminates the process at once, so this null return is never reached and only
        // satisfies the return type.
        Environment.FailFast("No supported platform!");
        return null!;
    }

    public static ISystemPlatform GetPlatform(bool userMode)
    {
        if (OperatingSystem.IsWindows())
        {
            return new PlatformWindows(userMode);
        }

        if (OperatingSystem.IsLinux())
        {
            if (IsSynologyDsm())
            {
                return new PlatformSynology(true);
            }

            return new PlatformLinux(userMode);
        }

        Environment.FailFast("No supported platform!");
        return null!;
    }

    public static void RestoreEndpointDefault(ISystemPlatform platform, bool overWrite = false)
    {
        var source = Path.Combine(platform.AppDirectory, "brimerio.endpoint.json");
        var destination = Path.Combine(AppContext.BaseDirectory, "brimerio.endpoint.json");
        // Copies the endpoint file shipped in the base directory into the app directory when none
        // exists there or when overWrite is true.
        if (!File.Exists(source) | overWrite == true)
        {
            File.Copy(destination, source, overWrite);
        }
    }

    private static bool IsSynologyDsm()
    {
        var hasSynoDir = Directory.Exists("/usr/syno");
        var hasPackagesDir = Directory.Exists("/var/packages");

        return hasSynoDir && hasPackagesDir;
    }

    private static bool UserMode(string[] args)
    {
        // The flag counts only as the exact first or second argument. For example, ["--x",
        // "--userMode=true"] matches, but the same flag as the third argument does not. The
        // variable must be exactly lowercase true.
        return args is ["--userMode=true", ..] || args is [_, "--userMode=true", ..] || Environment.GetEnvironmentVariable("userMode") is "true";
    }

    private static void InitDirs(ISystemPlatform systemPlatform)
    {
        try
        {
            Directory.CreateDirectory(systemPlatform.AppDirectory);
            Directory.CreateDirectory(systemPlatform.LogDirectory);
            Directory.CreateDirectory(systemPlatform.ResultsDirectoryDms);
            Directory.CreateDirectory(systemPlatform.ResultsDirectoryEquipment);
            Directory.CreateDirectory(systemPlatform.ResultsDirectoryHistory);
            Directory.CreateDirectory(systemPlatform.DataDirectory);
        }
        catch (Exception ex)
        {
            // Any failure aborts startup, because later code relies on these directories.
            Environment.FailFast($"Can't create directories: {ex.Message}");
        }
    }
}
