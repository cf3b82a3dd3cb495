using AxoNet.AwnCore;
using Bunit;
using BRIMERIO.Application;
using BRIMERIO.Application.Events;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Components.Controls;
using BRIMERIO.Core.Domain;
using BRIMERIO.Helper;
using BRIMERIO.Plugins.Repository.Dms.LiteDb;
using BRIMERIO.Plugins.Repository.Equipment.LiteDb;
using BRIMERIO.Resources;
using BRIMERIO.Tests.Cloud;
using BRIMERIO.Tests.Device;
using BRIMERIO.Tests.Repositories;
using BRIMERIO.Tests.UseCases;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MvvmGen.Events;

namespace BRIMERIO.Tests.Ui;

[Collection("LiteDb")]
public class StatusControlsTests
{
    [Fact]
    public async Task LoginGrids_ListTheStoresLogins_AndReloadOnLoginEvents()
    {
        using var ui = UiContext.Create();
        ui.Services.AddSingleton<ISystemPlatform>(new TestPlatform());
        ui.Services.AddSingleton<IEventAggregator, EventAggregator>();
        ui.Services.AddLiteDbDmsRepository().AddLiteDbEquipmentRepository().AddApplicationServices();
        var dms = ui.Services.GetRequiredService<IDmsRepository>();
        var equipment = ui.Services.GetRequiredService<IEquipmentRepository>();
        var events = ui.Services.GetRequiredService<IEventAggregator>();
        try
        {
            await dms.DmsLoginRepository.CreateAsync(new LoginModel { Id = "DMS01WKSTAT_001", IPAddress = "127.0.0.1" });
            var dmsGrid = ui.Render<StatusDmsControl>();
            var equipmentGrid = ui.Render<StatusEquipmentControl>();
            Assert.Contains("WKSTAT_001", dmsGrid.Markup);
            Assert.DoesNotContain("WKSTAT_002", equipmentGrid.Markup);

            await equipment.EquipmentLoginRepository.CreateAsync(new LoginModel { Id = "EQU01WKSTAT_002", IPAddress = "127.0.0.1" });
            events.Publish(new ServiceLoggedInEvent());
            equipmentGrid.WaitForAssertion(() => Assert.Contains("WKSTAT_002", equipmentGrid.Markup));

            await dms.DmsLoginRepository.DeleteByIdAsync("DMS01WKSTAT_001");
            events.Publish(new ServiceLoggedOutEvent());
            dmsGrid.WaitForAssertion(() => Assert.DoesNotContain("WKSTAT_001", dmsGrid.Markup));
        }
        finally
        {
            dms.Close();
            equipment.Close();
        }
    }

    [Fact]
    public async Task InformationControl_ShowsVersionAndState_AndFollowsStateChangedEvents()
    {
        await using var host = new DeviceHost();
        await using var updateServer = await CloudConnectorTests.StartCloudAsync("--CloudServer:UpdateVersion", "1.3", "--CloudServer:UpdateDownloadUrl", "http://updates/1.3.zip");
        using var ui = UiContext.Create();
        ui.Services.AddFallbackServiceProvider(host.Services);
        ui.Services.AddSingleton<IRuntimeSettings>(new TestSettings { Version = "1.2.0.0" });
        ui.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["UpdateServer:Url"] = CloudConnectorTests.Address(updateServer) }).Build());
        ui.Services.AddSingleton<ICertificateHelper>(ActivatorUtilities.CreateInstance<CertificateHelper>(host.Services));
        var evbeRio = host.EvbeRio;
        var equipment = host.Equipment;
        await DeviceHost.WaitUntil(() => evbeRio is { DmsIsConnected: true, ResultIsConnected: true } && equipment.EquipmentIsConnected);

        var status = ui.Render<StatusInformationControl>();
        status.WaitForAssertion(() => Assert.Contains($"<b>{CommonResources.Connected}</b>", status.Markup), TimeSpan.FromSeconds(30));
        // the version of the settings, and the newer release the update server offers
        Assert.Contains($"{CommonResources.RunningVersion} <b>1.2.0.0</b>", status.Markup);
        Assert.Contains($"<a href=\"http://updates/1.3.zip\" target=\"_blank\">{CommonResources.UpdateAvailable} 1.3</a>", status.Markup);

        AwnNetman.SetDown(host.Address, true);
        try
        {
            status.WaitForAssertion(() => Assert.Contains($"<b>{CommonResources.Disconnected}</b>", status.Markup), TimeSpan.FromSeconds(15));
        }
        finally
        {
            AwnNetman.SetDown(host.Address, false);
        }
    }
}
