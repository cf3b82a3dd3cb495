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
using BRIMERIO.Resources;
using BRIMERIO.Tests.Cloud;
using BRIMERIO.Tests.Repositories;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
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

    private static AngleSharp.Dom.IElement Button(IRenderedComponent<CloudNewControl> component, string text)
        => component.FindComponents<RadzenButton>().Single(b => b.Instance.Text == text).Find("button");
}
