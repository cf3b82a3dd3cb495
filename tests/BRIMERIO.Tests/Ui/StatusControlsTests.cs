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
    public async Task LoginGrids_ShowRowsUpdatedInPlace_WhenTheEventComesFromAnotherThread()
    {
        using var ui = UiContext.Create();
        var (dms, equipment, events) = await AddLoginStoresAsync(ui);
        try
        {
            var dmsGrid = ui.Render<StatusDmsControl>();
            var equipmentGrid = ui.Render<StatusEquipmentControl>();

            // the same clients log in again from other addresses: their rows stay and change
            await dms.DmsLoginRepository.UpdateAsync(new LoginModel { Id = "DMS01WKSTAT_001", IPAddress = "10.0.0.1" });
            await equipment.EquipmentLoginRepository.UpdateAsync(new LoginModel { Id = "EQU01WKSTAT_002", IPAddress = "10.0.0.2" });
            await Task.Run(() => events.Publish(new ServiceLoggedInEvent()));
            dmsGrid.WaitForAssertion(() => Assert.Contains("10.0.0.1", dmsGrid.Markup));
            equipmentGrid.WaitForAssertion(() => Assert.Contains("10.0.0.2", equipmentGrid.Markup));
        }
        finally
        {
            dms.Close();
            equipment.Close();
        }
    }

    [Fact]
    public async Task LoginGrids_KeepTheirRows_WhenTheReloadOnALoginEventFails()
    {
        using var ui = UiContext.Create();
        var (dms, equipment, events) = await AddLoginStoresAsync(ui);
        try
        {
            var dmsGrid = ui.Render<StatusDmsControl>();
            var equipmentGrid = ui.Render<StatusEquipmentControl>();

            // an Id without a location cannot be split into a row, so the reload throws; that
            // must not leave the event handlers
            await dms.DmsLoginRepository.CreateAsync(new LoginModel { Id = "DMS", IPAddress = "127.0.0.1" });
            await equipment.EquipmentLoginRepository.CreateAsync(new LoginModel { Id = "EQU", IPAddress = "127.0.0.1" });
            var publisher = new ThrowCatchingContext();
            await Task.Run(() =>
            {
                SynchronizationContext.SetSynchronizationContext(publisher);
                events.Publish(new ServiceLoggedInEvent());
            });

            Assert.Empty(publisher.Escaped);
            Assert.Contains("WKSTAT_001", dmsGrid.Markup);
            Assert.Contains("WKSTAT_002", equipmentGrid.Markup);
        }
        finally
        {
            dms.Close();
            equipment.Close();
        }
    }

    /// <summary>The login stores, each holding one client's login.</summary>
    private static async Task<(IDmsRepository, IEquipmentRepository, IEventAggregator)> AddLoginStoresAsync(BunitContext ui)
    {
        ui.Services.AddSingleton<ISystemPlatform>(new TestPlatform());
        ui.Services.AddSingleton<IEventAggregator, EventAggregator>();
        ui.Services.AddLiteDbDmsRepository().AddLiteDbEquipmentRepository().AddApplicationServices();
        var dms = ui.Services.GetRequiredService<IDmsRepository>();
        var equipment = ui.Services.GetRequiredService<IEquipmentRepository>();
        await dms.DmsLoginRepository.CreateAsync(new LoginModel { Id = "DMS01WKSTAT_001", IPAddress = "127.0.0.1" });
        await equipment.EquipmentLoginRepository.CreateAsync(new LoginModel { Id = "EQU01WKSTAT_002", IPAddress = "127.0.0.1" });
        return (dms, equipment, ui.Services.GetRequiredService<IEventAggregator>());
    }

    /// <summary>
    /// The publisher's context: an exception that leaves an async void handler is posted here (on a
    /// thread without one it would end the process), and kept.
    /// </summary>
    private sealed class ThrowCatchingContext : SynchronizationContext
    {
        public List<Exception> Escaped { get; } = [];

        public override void Post(SendOrPostCallback d, object? state)
        {
            try
            {
                d(state);
            }
            catch (Exception e)
            {
                Escaped.Add(e);
            }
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
