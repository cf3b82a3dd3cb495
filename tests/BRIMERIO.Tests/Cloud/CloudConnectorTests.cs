using System.Net;
using System.Net.Http.Json;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Enums;
using BRIMERIO.Core.Model;
using BRIMERIO.Plugins.CloudConnector;
using BRIMERIO.Plugins.Repository.Dms.LiteDb;
using BRIMERIO.Plugins.Repository.Equipment.LiteDb;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using BRIMERIO.Tests.Device;
using BRIMERIO.Tests.Repositories;
using BRIMERIO.Tests.UseCases;
using CloudServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;

namespace BRIMERIO.Tests.Cloud;

/// <summary>
/// The cloud connector as AddCloudConnector wires it, against the cloud stand-in on 127.0.0.1.
/// </summary>
[Collection("LiteDb")]
public sealed class CloudConnectorTests : IAsyncLifetime
{
    private readonly TestSettings _settings = new();
    private WebApplication _server = null!;
    private ServiceProvider _provider = null!;
    private HttpClient _cloud = null!;
    private ICloudConnector _connector = null!;

    public async Task InitializeAsync()
    {
        _server = await StartCloudAsync();
        _cloud = new HttpClient { BaseAddress = new Uri(Address(_server)) };
        _settings.CloudApis.Add(new CloudApi { Id = "c1", Url = Address(_server), User = string.Empty });
        _provider = new TestPlatform().Build(s => s
            .AddLogging()
            .AddSingleton<IRuntimeSettings>(_settings)
            .AddLiteDbDmsRepository()
            .AddLiteDbEquipmentRepository()
            .AddCloudConnector()
            .AddHttpClient<ICloudSupport, CloudSupport>().Services);
        _connector = _provider.GetRequiredService<ICloudConnector>();
        Assert.False((await _connector.SyncWithSettings()).IsError);
    }

    public async Task DisposeAsync()
    {
        _connector.Close();
        await _provider.DisposeAsync();
        await _server.DisposeAsync();
    }

    [Fact]
    public async Task CloudInSettings_IsSyncedHealthyAndConnected()
    {
        Assert.Equal(CloudState.Ok, (await _connector.GetCloudApis()).Single().State);
        Assert.Equal(200, (await PushAsync(CloudAction.M2MUpdateData, "*")).Status);
    }

    [Fact]
    public async Task ExportPut_ReachesTheCloud()
    {
        _provider.GetRequiredService<ICloudExport>().EnqueueDmsPut(new CloudPutAction(new CloudOwnerRequest { Id = "O1", LastName = "Doe" }));

        var owner = await PollAsync(() => _cloud.GetAsync("brimerio/owners/O1"), r => r.IsSuccessStatusCode);
        Assert.Contains("Doe", await owner.Content.ReadAsStringAsync());

        // a position as the program writes it (enums by name) is read back on the cloud's event
        _provider.GetRequiredService<ICloudExport>().EnqueueDmsPut(new CloudPutAction(new CloudOrderRequest { Id = "ORD", VehicleId = "V1" }));
        _provider.GetRequiredService<ICloudExport>().EnqueueDmsPut(new CloudPutAction(new CloudTaskRequest { Id = "T1", Position = 1, State = PublicModels.Enums.OrderState.Active }, "ORD"));
        await PollAsync(() => _cloud.GetAsync("brimerio/orders/ORD/positions/1"), r => r.IsSuccessStatusCode);
        Assert.Equal(200, (await PushAsync(CloudAction.CreateTask, "ORD/1")).Status);
        Assert.Equal(Core.Enums.OrderState.Active, (await _provider.GetRequiredService<IDmsRepository>().DmsOrderRepository.GetByIdAsync("ORD")).Value.Positions[1].State);
    }

    [Fact]
    public async Task ResultsOfOneDevice_AreStoredUnderTheirOwnIds()
    {
        var export = _provider.GetRequiredService<ICloudExport>();
        foreach (var resultId in new[] { "R1", "R2" })
            export.EnqueueDmsPut(new CloudPutAction(new CloudResultRequest { Id = "AWNTP00001", ResultId = resultId }, DeviceHost.ResultFile()));

        // the queue is worked in order: once R2 is there, R1 is too
        await PollAsync(() => _cloud.GetAsync("brimerio/results/R2"), r => r.IsSuccessStatusCode);
        var results = await _cloud.GetFromJsonAsync<List<CloudResultRequest>>("brimerio/results");
        Assert.Equal(["R1", "R2"], results!.Select(r => r.ResultId));
    }

    [Fact]
    public async Task PushedCreateAndDeleteVehicle_ChangeTheDmsStore()
    {
        var vehicles = _provider.GetRequiredService<IDmsRepository>().DmsVehicleRepository;
        await _cloud.PutAsJsonAsync("brimerio/vehicles/V1", new { id = "V1", licensePlate = "AB-123" });

        Assert.Equal(200, (await PushAsync(CloudAction.CreateVehicle, "V1")).Status);
        Assert.Equal("AB-123", (await vehicles.GetByIdAsync("V1")).Value.LicensePlate);

        Assert.Equal(200, (await PushAsync(CloudAction.DeleteVehicle, "V1")).Status);
        Assert.True((await vehicles.GetByIdAsync("V1")).IsError);
        await PollAsync(() => _cloud.GetAsync("brimerio/vehicles/V1"), r => r.StatusCode == HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task UnknownOrFailingAction_IsAnsweredWithErrorStatus()
    {
        Assert.Equal(501, (await PushAsync(CloudAction.TestAction, "x")).Status);

        var failed = await PushAsync(CloudAction.DeleteVehicle, "unknown");
        Assert.Equal(404, failed.Status);
        Assert.NotEmpty(failed.Error);
    }

    [Fact]
    public async Task CloudRemovedFromSettings_IsStopped()
    {
        await PollAsync(() => _cloud.GetFromJsonAsync<int>("devices"), n => n == 1);

        _settings.CloudApis.Clear();
        await _connector.SyncWithSettings();

        Assert.Null(await _connector.GetService("c1"));
        await PollAsync(() => _cloud.GetFromJsonAsync<int>("devices"), n => n == 0);
    }

    internal static async Task<WebApplication> StartCloudAsync(params string[] args)
    {
        var server = CloudServerApp.Build(["--urls", "http://127.0.0.1:0", .. args]);
        await server.StartAsync();
        return server;
    }

    internal static string Address(WebApplication server)
        => server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/";

    /// <summary>
    /// Pushes the event until the connected device has answered it.
    /// </summary>
    private Task<CloudEventResponse> PushAsync(CloudAction action, string changeId) => PushAsync(_cloud, action, changeId);

    internal static async Task<CloudEventResponse> PushAsync(HttpClient cloud, CloudAction action, string changeId)
    {
        var answers = await PollAsync(async () => await (await cloud.PostAsJsonAsync("push", new { action, changeId }))
            .Content.ReadFromJsonAsync<List<CloudEventResponse>>(), a => a!.Count > 0);
        return answers!.Single();
    }

    private static async Task<T> PollAsync<T>(Func<Task<T>> get, Func<T, bool> done)
    {
        for (var i = 0; ; i++)
        {
            var value = await get();
            if (done(value) || i == 50)
                return done(value) ? value : throw new TimeoutException();
            await Task.Delay(100);
        }
    }
}

public class CloudSupportTests
{
    [Fact]
    public async Task Checks_ReportHealthAndRefuseLicence()
    {
        await using var server = await CloudConnectorTests.StartCloudAsync("--CloudServer:User", "user", "--CloudServer:Password", "secret");
        var url = CloudConnectorTests.Address(server);
        using var provider = new ServiceCollection().AddLogging().AddHttpClient<ICloudSupport, CloudSupport>().Services.BuildServiceProvider();
        var support = provider.GetRequiredService<ICloudSupport>();

        Assert.True((await support.CheckHealth(url)).Value.IsHealthy);
        Assert.Equal(ErrorOr.ErrorType.Failure, (await support.CheckLicense(url, "user", "secret", "standin", "c1")).FirstError.Type);
        Assert.Equal(ErrorOr.ErrorType.Unauthorized, (await support.CheckLicense(url, "user", "wrong", "standin", "c1")).FirstError.Type);
    }
}
