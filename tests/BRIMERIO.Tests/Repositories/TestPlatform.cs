using System.Security.Cryptography.X509Certificates;
using BRIMERIO.Application.Interfaces.Platform;
using LiteDB;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace BRIMERIO.Tests.Repositories;

/// <summary>
/// Test double of ISystemPlatform: the data files of a fresh temporary data directory.
/// Build() wires the services as Program.cs does (registration method, platform singleton, loggers, LiteDB mapper).
/// </summary>
internal sealed class TestPlatform : ISystemPlatform
{
    public TestPlatform()
    {
        DataDirectory = Directory.CreateTempSubdirectory("brimerio-repos-").FullName;
        DmsDataFile = Path.Combine(DataDirectory, "brimerio.dms.data");
        EquipmentDataFile = Path.Combine(DataDirectory, "brimerio.equipment.data");
        LprDataFile = Path.Combine(DataDirectory, "brimerio.lpr.data");
        SettingsFile = Path.Combine(DataDirectory, "brimerio.settings");
    }

    public ServiceProvider Build(Func<IServiceCollection, IServiceCollection> register)
    {
        BsonMapper.Global.EmptyStringToNull = false;
        var services = new ServiceCollection();
        services.AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        services.AddSingleton<ISystemPlatform>(this);
        register(services);
        return services.BuildServiceProvider();
    }

    public PlatformType Platform => PlatformType.Linux;
    public string HostName => "localhost";
    public string DnsSuffix => "";
    public string PrimaryIpAddress => "127.0.0.1";
    public bool UserMode => true;
    public string AppDirectory => DataDirectory;
    public string DataDirectory { get; }
    public string LogDirectory => DataDirectory;
    public string ResultsDirectoryDms => DataDirectory;
    public string ResultsDirectoryEquipment => DataDirectory;
    public string ResultsDirectoryHistory => DataDirectory;
    public string DmsDataFile { get; set; }
    public string EquipmentDataFile { get; set; }
    public string LprDataFile { get; set; }
    public string SettingsFile { get; set; }
    public StoreLocation StoreLocation { get; set; } = StoreLocation.CurrentUser;
    public ICredentialManager CredentialManager => throw new NotSupportedException();

    public Task<LoginResult> AuthenticateUserAsync(string user, string password, string oneTimeCode, out nint token)
    {
        token = 0;
        return Task.FromResult(LoginResult.Failed);
    }

    public void FreeUserToken(nint token) { }
    public string GetFriendlyOsName() => "test";
    public string GetRunTimeInfo() => "test";
    public bool IsAdminUser(string user, nint token) => false;
}

/// <summary>
/// LiteDB 5.0.21: BsonMapper.Global is not safe on a type's first use from parallel threads
/// (litedb-org/LiteDB#2536), so the tests that open a store run alone.
/// </summary>
[Xunit.CollectionDefinition("LiteDb", DisableParallelization = true)]
public class LiteDbCollection;
