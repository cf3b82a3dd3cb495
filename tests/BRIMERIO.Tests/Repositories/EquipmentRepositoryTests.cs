using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.Equipment.LiteDb;
using ErrorOr;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIMERIO.Tests.Repositories;

[Collection("LiteDb")]
public class EquipmentRepositoryTests
{
    [Fact]
    public async Task Store_IsCreatedOnFreshFile_AndReopenedWithItsData()
    {
        var platform = new TestPlatform();
        int eventId;
        using (var provider = platform.Build(s => s.AddLiteDbEquipmentRepository()))
        {
            var equipment = provider.GetRequiredService<IEquipmentRepository>();
            Assert.False((await equipment.EquipmentVehicleRepository.CreateAsync(new VehicleModel { Id = "V1", LicensePlate = "P-1", OwnerId = "O1" })).IsError);
            var first = equipment.GetNextEventId();
            eventId = equipment.GetNextEventId();
            Assert.True(eventId > first);
            equipment.SaveToDisk(platform.EquipmentDataFile);
            equipment.Close();
        }

        using (var provider = platform.Build(s => s.AddLiteDbEquipmentRepository()))
        {
            var equipment = provider.GetRequiredService<IEquipmentRepository>();
            Assert.Equal("V1", Assert.Single(await equipment.EquipmentVehicleRepository.GetByOwnerIdAsync("O1")).Id);
            Assert.True(equipment.GetNextEventId() > eventId);
            equipment.Close();
        }
    }

    [Fact]
    public async Task Crud_GivesConflictAndNotFound()
    {
        using var provider = new TestPlatform().Build(s => s.AddLiteDbEquipmentRepository());
        var equipment = provider.GetRequiredService<IEquipmentRepository>();
        var orders = equipment.EquipmentOrderRepository;

        Assert.Equal(ErrorType.NotFound, (await orders.CreatePositionAsync("A1", new TaskModel { Position = 1 })).FirstError.Type);
        Assert.False((await orders.CreateAsync(new OrderModel { Id = "A1", VehicleId = "V1" })).IsError);
        Assert.Equal(ErrorType.Conflict, (await orders.CreateAsync(new OrderModel { Id = "A1" })).FirstError.Type);
        Assert.False((await orders.CreatePositionAsync("A1", new TaskModel { Position = 1 })).IsError);
        Assert.Equal(ErrorType.Conflict, (await orders.CreatePositionAsync("A1", new TaskModel { Position = 1 })).FirstError.Type);
        Assert.Equal(ErrorType.NotFound, (await orders.UpdatePositionAsync("A1", new TaskModel { Position = 2 })).FirstError.Type);
        Assert.Equal("A1", Assert.Single(await orders.GetByVehicleIdAsync("V1")).Id);
        Assert.False((await orders.DeleteAsync(new OrderModel { Id = "A1" })).IsError);
        Assert.Equal(ErrorType.NotFound, (await orders.DeleteByIdAsync("A1")).FirstError.Type);
        equipment.Close();
    }
}
