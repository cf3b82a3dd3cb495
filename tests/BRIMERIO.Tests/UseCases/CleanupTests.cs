using BRIMERIO.Application;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Application.PluginInterfaces.Repository.Lpr;
using BRIMERIO.Application.UseCase.Dms;
using BRIMERIO.Application.UseCase.Equipment;
using BRIMERIO.Application.UseCase.History;
using BRIMERIO.Application.UseCase.Lpr;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.Dms.LiteDb;
using BRIMERIO.Plugins.Repository.Equipment.LiteDb;
using BRIMERIO.Plugins.Repository.Lpr.LiteDb;
using BRIMERIO.Tests.Repositories;
using Microsoft.Extensions.DependencyInjection;

namespace BRIMERIO.Tests.UseCases;

/// <summary>
/// Each cleanup, wired as the program does (AddApplicationServices and the store registrations),
/// removes only what is older than its setting (5 days here): items 10 days old go, new ones stay.
/// </summary>
[Collection("LiteDb")]
public class CleanupTests
{
    private static readonly DateTime Old = DateTime.Now.AddDays(-10);

    private static ServiceProvider Build(TestPlatform platform, Func<IServiceCollection, IServiceCollection> stores) =>
        platform.Build(s => stores(s.AddApplicationServices().AddSingleton<IRuntimeSettings>(new TestSettings())));

    private static (string oldFile, string newFile) ResultFiles(string directory)
    {
        var oldFile = Path.Combine(directory, "old.xml");
        var newFile = Path.Combine(directory, "new.xml");
        File.WriteAllText(oldFile, "<r/>");
        File.WriteAllText(newFile, "<r/>");
        File.SetLastWriteTime(oldFile, Old);
        return (oldFile, newFile);
    }

    [Fact]
    public async Task DmsCleanup_RemovesOldOrdersResultsFilesAndM2M()
    {
        var platform = new TestPlatform();
        using var provider = Build(platform, s => s.AddLiteDbDmsRepository());
        var dms = provider.GetRequiredService<IDmsRepository>();
        await dms.DmsOrderRepository.CreateAsync(new OrderModel { Id = "OLD", LastModified = Old }, keepLastModified: true);
        await dms.DmsOrderRepository.CreateAsync(new OrderModel { Id = "NEW" });
        var unassigned = new UnassignedResultsModel { Id = "P-1", LicensePlate = "P-1" };
        unassigned.Results.Add(new ResultModel { ResultId = "R-OLD", Received = Old });
        unassigned.Results.Add(new ResultModel { ResultId = "R-NEW", Received = DateTime.Now });
        await dms.DmsResultRepository.CreateAsync(unassigned, keepLastModified: true);
        await dms.DmsM2MDataRepository.CreateAsync(new M2MDataModel { Id = "M-OLD", M2MId = "X", LastModified = Old });
        await dms.DmsM2MDataRepository.CreateAsync(new M2MDataModel { Id = "M-NEW", M2MId = "X", LastModified = DateTime.Now });
        var (oldFile, newFile) = ResultFiles(platform.ResultsDirectoryDms);

        await provider.GetRequiredService<DmsCleanup>().RunCleanup();

        Assert.Equal("NEW", Assert.Single(await dms.DmsOrderRepository.GetAsync()).Id);
        Assert.Equal("R-NEW", Assert.Single(Assert.Single(await dms.DmsResultRepository.GetAsync()).Results).ResultId);
        Assert.Equal("M-NEW", Assert.Single(await dms.DmsM2MDataRepository.GetAsync()).Id);
        Assert.False(File.Exists(oldFile));
        Assert.True(File.Exists(newFile));
        dms.Close();
    }

    [Fact]
    public async Task EquipmentCleanup_RemovesOldOrdersAndFiles()
    {
        var platform = new TestPlatform();
        using var provider = Build(platform, s => s.AddLiteDbEquipmentRepository());
        var equipment = provider.GetRequiredService<IEquipmentRepository>();
        await equipment.EquipmentOrderRepository.CreateAsync(new OrderModel { Id = "OLD", LastModified = Old }, keepLastModified: true);
        await equipment.EquipmentOrderRepository.CreateAsync(new OrderModel { Id = "NEW" });
        var (oldFile, newFile) = ResultFiles(platform.ResultsDirectoryEquipment);

        await provider.GetRequiredService<EquipmentCleanup>().RunCleanup();

        Assert.Equal("NEW", Assert.Single(await equipment.EquipmentOrderRepository.GetAsync()).Id);
        Assert.False(File.Exists(oldFile));
        Assert.True(File.Exists(newFile));
        equipment.Close();
    }

    [Fact]
    public async Task HistoryCleanup_RemovesOldFiles()
    {
        var platform = new TestPlatform();
        using var provider = Build(platform, s => s);
        var (oldFile, newFile) = ResultFiles(platform.ResultsDirectoryHistory);

        await provider.GetRequiredService<HistoryCleanup>().RunCleanup();

        Assert.False(File.Exists(oldFile));
        Assert.True(File.Exists(newFile));
    }

    [Fact]
    public async Task LprCleanup_RemovesRegistrationsOnlyOnceOlderThanSetting()
    {
        var platform = new TestPlatform();
        using var provider = Build(platform, s => s.AddLiteDbLprRepository());
        var lpr = provider.GetRequiredService<ILprRepository>();
        await lpr.CreateOrUpdateCaptureAsync("P-1", new CaptureModel { Time = DateTime.Now, Location = "gate" });
        var cleanup = provider.GetRequiredService<LprCleanup>();

        await cleanup.RunCleanup();
        Assert.True(await lpr.ExistsAsync("P-1"));

        ((TestSettings)provider.GetRequiredService<IRuntimeSettings>()).CleanupDaysLpr = 0;
        await cleanup.RunCleanup();
        Assert.False(await lpr.ExistsAsync("P-1"));
        lpr.Close();
    }
}
