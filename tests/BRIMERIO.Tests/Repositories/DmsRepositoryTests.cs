using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.Dms.LiteDb;
using ErrorOr;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIMERIO.Tests.Repositories;

[Collection("LiteDb")]
public class DmsRepositoryTests
{
    [Fact]
    public async Task Store_IsCreatedOnFreshFile_AndReopenedWithItsData()
    {
        var platform = new TestPlatform();
        int eventId;
        using (var provider = platform.Build(s => s.AddLiteDbDmsRepository()))
        {
            var dms = provider.GetRequiredService<IDmsRepository>();
            Assert.False((await dms.DmsOwnerRepository.CreateAsync(new OwnerModel { Id = "O1", Email = "o1@localhost" })).IsError);
            var first = dms.GetNextEventId();
            eventId = dms.GetNextEventId();
            Assert.True(eventId > first);
            dms.SaveToDisk(platform.DmsDataFile);
            dms.Close();
        }

        using (var provider = platform.Build(s => s.AddLiteDbDmsRepository()))
        {
            var dms = provider.GetRequiredService<IDmsRepository>();
            Assert.Equal("O1", (await dms.DmsOwnerRepository.GetOwnerByEmail("o1@localhost")).Value.Id);
            Assert.True(dms.GetNextEventId() > eventId);
            dms.Close();
        }
    }

    [Fact]
    public async Task Crud_GivesConflictAndNotFound()
    {
        using var provider = new TestPlatform().Build(s => s.AddLiteDbDmsRepository());
        var dms = provider.GetRequiredService<IDmsRepository>();
        var vehicles = dms.DmsVehicleRepository;

        Assert.False((await vehicles.CreateAsync(new VehicleModel { Id = "V1", LicensePlate = "P-1", Vin = "VIN1" })).IsError);
        Assert.Equal(ErrorType.Conflict, (await vehicles.CreateAsync(new VehicleModel { Id = "V1" })).FirstError.Type);
        Assert.Equal("V1", (await vehicles.GetByIdAsync("P-1")).Value.Id);
        Assert.Equal(ErrorType.NotFound, (await vehicles.UpdateAsync(new VehicleModel { Id = "V2" })).FirstError.Type);
        Assert.False((await vehicles.DeleteByIdAsync("V1")).IsError);
        Assert.Equal(ErrorType.NotFound, (await vehicles.GetByIdAsync("V1")).FirstError.Type);

        var orders = dms.DmsOrderRepository;
        Assert.Equal(ErrorType.NotFound, (await orders.CreatePositionAsync("A1", new TaskModel { Position = 1 })).FirstError.Type);
        await orders.CreateAsync(new OrderModel { Id = "A1", VehicleId = "V1" });
        Assert.False((await orders.CreatePositionAsync("A1", new TaskModel { Position = 1 })).IsError);
        Assert.Equal(ErrorType.Conflict, (await orders.CreatePositionAsync("A1", new TaskModel { Position = 1 })).FirstError.Type);
        Assert.Equal(ErrorType.NotFound, (await orders.GetPositionAsync("A1", 2)).FirstError.Type);
        dms.Close();
    }

    [Theory]
    [InlineData("")]
    [InlineData(null)]
    public async Task UnassignedResults_TwoPlatesWithoutVin_StayTwoRecords(string? vin)
    {
        using var provider = new TestPlatform().Build(s => s.AddLiteDbDmsRepository());
        var dms = provider.GetRequiredService<IDmsRepository>();
        foreach (var plate in new[] { "P-1", "P-2", "P-1" })
        {
            var unassigned = new UnassignedResultsModel { Id = plate, LicensePlate = plate, Vin = vin!, KbaNumber = string.Empty, OrderNumber = string.Empty };
            unassigned.Results.Add(new ResultModel { Id = Guid.NewGuid().ToString() });
            Assert.False((await dms.DmsResultRepository.CreateAsync(unassigned, keepLastModified: true)).IsError);
        }

        var records = (await dms.DmsResultRepository.GetAsync()).ToDictionary(r => r.LicensePlate);
        Assert.Equal(2, records.Count);
        Assert.Equal(2, records["P-1"].Results.Count);
        Assert.Single(records["P-2"].Results);
        dms.Close();
    }
}
