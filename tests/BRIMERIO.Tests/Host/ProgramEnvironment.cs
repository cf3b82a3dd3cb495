using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace BRIMERIO.Tests.Host;

/// <summary>
/// Starts the program through its own Main in user mode; the platform's directories are moved to
/// a temporary folder through XDG_DATA_HOME, and the settings that point at servers through
/// environment variables (which override the shipped brimerio.appsettings.json). The variables
/// are process-wide, so tests using it run in a collection without parallelization.
/// </summary>
internal sealed class ProgramEnvironment : IDisposable
{
    private static readonly string[] Variables = ["XDG_DATA_HOME", "HOME", "userMode", "Netman__Address", "CertificateServer__Url"];
    private readonly Dictionary<string, string?> _saved = Variables.ToDictionary(v => v, Environment.GetEnvironmentVariable);
    private readonly string _home = Directory.CreateTempSubdirectory("brimerio-host-").FullName;

    public ProgramEnvironment()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _home);
        // the user's certificate store (~/.dotnet/corefx/cryptography/x509stores) goes there too
        Environment.SetEnvironmentVariable("HOME", _home);
        Environment.SetEnvironmentVariable("userMode", "true");
        Environment.SetEnvironmentVariable("Netman__Address", NetmanAddress);
        // nothing listens there: the certificate download fails at once
        Environment.SetEnvironmentVariable("CertificateServer__Url", "http://127.0.0.1:1/");
    }

    /// <summary>The in-process NETMAN the program's connectors log in to.</summary>
    public string NetmanAddress { get; } = "127.0.0.1:" + Guid.NewGuid();

    public string AppDirectory => Path.Combine(_home, "brimerio");

    /// <summary>The program's log files, joined.</summary>
    public string ReadLog() =>
        string.Join("\n", Directory.GetFiles(Path.Combine(AppDirectory, "logs"), "brimerio-*.log").Select(File.ReadAllText));

    public static WebApplicationFactory<Program> CreateFactory() =>
        new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseContentRoot(AppContext.BaseDirectory));

    public void Dispose()
    {
        WaitForMainToEnd();
        foreach (var (name, value) in _saved)
        {
            Environment.SetEnvironmentVariable(name, value);
        }

        Directory.Delete(_home, true);
    }

    /// <summary>
    /// The factory's stop can return while Main's own stop is still closing the stores, so the
    /// folder is deleted once Main has logged its last line for every start it logged.
    /// </summary>
    private void WaitForMainToEnd()
    {
        for (var i = 0; i < 300 && Directory.Exists(Path.Combine(AppDirectory, "logs")); i++)
        {
            var log = ReadLog();
            if (log.Split("running async").Length == log.Split("----------------").Length)
            {
                return;
            }

            Thread.Sleep(100);
        }
    }
}
