using Bunit;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.ReaderWriter;
using BRIMERIO.Components.Controls;
using BRIMERIO.Core.Model;
using BRIMERIO.Model;
using BRIMERIO.Plugins.CloudConnector;
using BRIMERIO.Plugins.Repository.Dms.LiteDb;
using BRIMERIO.Plugins.Repository.Equipment.LiteDb;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.Resources;
using BRIMERIO.Tests.Cloud;
using BRIMERIO.Tests.Repositories;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Web;
using ErrorOr;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmGen.Events;
using Radzen.Blazor;

namespace BRIMERIO.Tests.Ui;

/// <summary>
/// The cloud page with the real settings, cloud support and connector, against the cloud stand-in.
/// </summary>
[Collection("LiteDb")]
public sealed class CloudPageTests : IAsyncLifetime
{
    private readonly TestPlatform _platform = new();
    private readonly RuntimeSettings _settings = new();
    private readonly BunitContext _ui = UiContext.Create();
    private WebApplication _server = null!;
    private string _url = null!;

    public async Task InitializeAsync()
    {
        _server = await CloudConnectorTests.StartCloudAsync();
        _url = CloudConnectorTests.Address(_server);
        _ui.Services.AddSingleton<ISystemPlatform>(_platform);
        _ui.Services.AddSingleton<IRuntimeSettings>(_settings);
        _ui.Services.AddSingleton<IEventAggregator, EventAggregator>();
        _ui.Services.AddLiteDbDmsRepository().AddLiteDbEquipmentRepository().AddCloudConnector()
            .AddHttpClient<ICloudSupport, CloudSupport>();
    }

    public async Task DisposeAsync()
    {
        _ui.Services.GetRequiredService<ICloudConnector>().Close();
        _ui.Services.GetRequiredService<IDmsRepository>().Close();
        _ui.Dispose();
        await _server.DisposeAsync();
    }

    [Fact]
    public async Task Check_ShowsTheStepsUpToTheRefusedLicence_AndAKnownUrlAsExisting()
    {
        var check = _ui.Render<CloudNewControl>();
        await check.InvokeAsync(() => check.FindComponent<RadzenTextBox>().Instance.ValueChanged.InvokeAsync(_url));
        await Button(check, CommonResources.CheckCloudConnection).ClickAsync(new MouseEventArgs());

        // health and hotline passed, the privacy policy link came from the legal step, the licence was refused
        check.WaitForAssertion(() => Assert.Contains(CommonResources.LicenseNotValid, check.Markup));
        Assert.Contains($"href=\"{_url}privacy\"", check.Markup);
        Assert.True(check.FindComponents<RadzenButton>().Single(b => b.Instance.Text == CommonResources.AddCloudConnection).Instance.Disabled);

        _settings.CloudApis.Add(new CloudApi { Id = "c1", Url = _url });
        await Button(check, CommonResources.CheckCloudConnection).ClickAsync(new MouseEventArgs());
        check.WaitForAssertion(() => Assert.Contains(CommonResources.CloudAlreadyExists, check.Markup));
    }

    [Fact]
    public async Task CloudInSettings_IsListedHealthy_AndDeletedFromSettingsAndConnector()
    {
        _settings.CloudApis.Add(new CloudApi { Id = "c1", Url = _url });
        var connector = _ui.Services.GetRequiredService<ICloudConnector>();
        Assert.False((await connector.SyncWithSettings()).IsError);

        var page = _ui.Render<BRIMERIO.Components.Pages.Cloud>();
        var list = page.FindComponent<StatusCloudControl>();
        Assert.Contains(CommonResources.CloudHealthy, list.Markup);
        Assert.Contains("text-success bi bi-check-circle-fill", list.Markup);

        await list.Find("button.btn-link").ClickAsync(new MouseEventArgs());

        list.WaitForAssertion(() => Assert.DoesNotContain(CommonResources.CloudHealthy, list.Markup));
        Assert.Empty(JsonReader<RuntimeSettings>.ReadFromFile(_platform.SettingsFile).CloudApis);
        Assert.Null(await connector.GetService("c1"));
    }

    [Fact]
    public async Task Check_LinksThePrivacyPolicyOnlyWhenItIsAnHttpOrHttpsUrl()
    {
        var check = await CheckAsync(new CheckedCloud { PrivacyPolicy = "javascript:void(0)" });

        check.WaitForAssertion(() => Assert.Contains(CommonResources.LicenseNotValid, check.Markup));
        Assert.Contains("<strong>javascript:void(0)</strong>", check.Markup);
        Assert.DoesNotContain("href=\"javascript:", check.Markup);
    }

    [Fact]
    public async Task Check_StopsAtAnUnhealthyAnswer_AfterAHealthyCheck()
    {
        var cloud = new CheckedCloud();
        var check = await CheckAsync(cloud);
        // a healthy cloud gets as far as the licence, which the stand-in refuses
        check.WaitForAssertion(() => Assert.Contains(CommonResources.LicenseNotValid, check.Markup));

        cloud.Healthy = false;
        await Button(check, CommonResources.CheckCloudConnection).ClickAsync(new MouseEventArgs());

        check.WaitForAssertion(() => Assert.Contains(CommonResources.CloudEndpointNotHealthy, check.Markup));
        Assert.True(AddButton(check).Disabled);
    }

    /// <summary>
    /// Renders the new-cloud form with the stand-in's URL and runs its check against the given cloud.
    /// </summary>
    private async Task<IRenderedComponent<CloudNewControl>> CheckAsync(CheckedCloud cloud)
    {
        _ui.Services.AddSingleton<ICloudSupport>(cloud);
        var check = _ui.Render<CloudNewControl>();
        await check.InvokeAsync(() => check.FindComponent<RadzenTextBox>().Instance.ValueChanged.InvokeAsync(_url));
        await Button(check, CommonResources.CheckCloudConnection).ClickAsync(new MouseEventArgs());
        return check;
    }

    private static RadzenButton AddButton(IRenderedComponent<CloudNewControl> component)
        => component.FindComponents<RadzenButton>().Single(b => b.Instance.Text == CommonResources.AddCloudConnection).Instance;

    private static AngleSharp.Dom.IElement Button(IRenderedComponent<CloudNewControl> component, string text)
        => component.FindComponents<RadzenButton>().Single(b => b.Instance.Text == text).Find("button");

    /// <summary>
    /// The stand-in, answering with the health and privacy policy the test sets.
    /// </summary>
    private sealed class CheckedCloud : ICloudSupport
    {
        private readonly CloudSupport _cloud = new(new HttpClient(), NullLogger<CloudSupport>.Instance);

        public bool Healthy { get; set; } = true;
        public string? PrivacyPolicy { get; init; }

        public Task<ErrorOr<Success>> CheckLicense(string url, string user, string password, string name, string id, HttpClient? httpClient = null)
            => _cloud.CheckLicense(url, user, password, name, id, httpClient);

        public async Task<ErrorOr<CloudHealthResponse>> CheckHealth(string url, HttpClient? httpClient = null)
        {
            var health = await _cloud.CheckHealth(url, httpClient);
            return health.IsError ? health : health.Value with { IsHealthy = Healthy };
        }

        public async Task<ErrorOr<string>> GetLegal(string url, HttpClient? httpClient = null)
            => PrivacyPolicy is null ? await _cloud.GetLegal(url, httpClient) : PrivacyPolicy;

        public Task<ErrorOr<Success>> CheckNotification(string url, string user, string password, HttpClient? httpClient = null)
            => _cloud.CheckNotification(url, user, password, httpClient);
        public Task<ErrorOr<CloudDeviceInfoResponse>> GetDeviceInfo(string url, string user, string password, HttpClient? httpClient = null)
            => _cloud.GetDeviceInfo(url, user, password, httpClient);
        public Task<ErrorOr<string>> GetHotline(string url, HttpClient? httpClient = null) => _cloud.GetHotline(url, httpClient);
        public Task<ErrorOr<Success>> ReportUsage(string url, string guid, string name) => _cloud.ReportUsage(url, guid, name);
    }
}
