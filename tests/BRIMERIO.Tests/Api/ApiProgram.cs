using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using AxoNet.AwnCore;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Tests.Authentication;
using BRIMERIO.Tests.Device;
using BRIMERIO.Tests.Host;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BRIMERIO.Tests.Api;

[CollectionDefinition("Api", DisableParallelization = true)]
public class ApiCollection : ICollectionFixture<ApiProgram>
{
}

/// <summary>
/// One running program for the API tests (started as <see cref="ProgramEnvironment"/> starts it),
/// a client with a bearer token signed with the configured key AppSettings:Secret (the licence
/// service refuses every login, so no token is ever issued), and a device logged in to the
/// program's NETMAN once all connectors report connected.
/// </summary>
public sealed class ApiProgram : IAsyncLifetime
{
    private readonly ProgramEnvironment _environment = new();
    private WebApplicationFactory<Program> _factory = null!;

    public HttpClient Client { get; private set; } = null!;
    public AwnAsyncService Device { get; private set; } = null!;
    public string NetmanAddress => _environment.NetmanAddress;
    public IServiceProvider Services => _factory.Services;

    public async Task InitializeAsync()
    {
        _factory = ProgramEnvironment.CreateFactory();
        Client = _factory.CreateClient();
        Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Token(Services));

        var evbeRio = Services.GetRequiredService<IEvbeRio>();
        var equipment = Services.GetRequiredService<ICyletorEquipmentConnector>();
        var lpr = Services.GetRequiredService<ICyletorLprConnector>();
        await DeviceHost.WaitUntil(() => evbeRio is { DmsIsConnected: true, ResultIsConnected: true, SetpointIsConnected: true }
            && equipment is { EquipmentIsConnected: true, SetpointIsConnected: true } && lpr.LprIsConnected, 30);
        Device = await LoginAsync("AWNTP00001", "WKSTAT_001");
    }

    public Task<AwnAsyncService> LoginAsync(string dId, string dLoc) => DeviceHost.LoginAsync(NetmanAddress, dId, dLoc);

    public async Task<JsonNode> GetJsonAsync(string url)
    {
        using var response = await Client.GetAsync(url);
        Assert.True(response.IsSuccessStatusCode, $"GET {url}: {(int)response.StatusCode}");
        return JsonNode.Parse(await response.Content.ReadAsStringAsync())!;
    }

    /// <summary>A bearer token signed with the program's configured key.</summary>
    public static string Token(IServiceProvider services) => TokenAuthenticationTests.Token(
        services.GetRequiredService<IConfiguration>()["AppSettings:Secret"]!, DateTime.UtcNow.AddHours(1));

    public async Task DisposeAsync()
    {
        await Device.DisconnectAsync();
        await _factory.DisposeAsync();
        _environment.Dispose();
    }
}
