using AxoNet.AwnCore;
using BRIMERIO.Application.Extensions;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Request;
using CoreEnums = BRIMERIO.Core.Enums;
using PublicEnums = BRIMERIO.PublicModels.Enums;
using Xunit;

namespace BRIMERIO.Tests.Application;

/// <summary>
/// request → model → response (and cloud response → model → cloud request) keep every field and
/// enum value, one round trip per model family.
/// </summary>
public class MappingTests
{
    [Fact]
    public void Owner_round_trip_keeps_every_field()
    {
        var request = Fill.All<OwnerRequest>();

        Fill.AssertSame(request, request.CreateFromRequest().ToResponse());
    }

    [Fact]
    public void Order_round_trip_keeps_number_vehicle_and_positions()
    {
        var model = new OrderRequest { OrderNumber = "A7", VehicleId = "V1" }.CreateFromRequest();
        model.Positions[1] = Fill.All<TaskRequest>().CreateModelFromTaskRequest();

        var response = model.ToResponse();

        Assert.Equal(("A7", "V1"), (response.OrderNumber, response.VehicleId));
        Assert.Single(response.Tasks);
    }

    [Fact]
    public void Task_round_trips_keep_every_field_and_enum_value()
    {
        var request = Fill.All<TaskRequest>() with { State = PublicEnums.OrderState.Active, ResultCode = PublicEnums.ResultCode.Ok };
        var model = request.CreateModelFromTaskRequest();
        Assert.Equal(CoreEnums.OrderState.Active, model.State);
        Fill.AssertSame(request, model.ToResponse());

        var cloud = Fill.All<CloudTaskResponse>();
        Fill.AssertSame(cloud, cloud.FromCloudResponse().ToCloudRequest());
    }

    [Fact]
    public void Vehicle_round_trips_keep_every_field_and_enum_value()
    {
        var request = Fill.All<VehicleRequest>();
        Fill.AssertSame(request, request.CreateFromRequest().ToResponse());

        var cloud = Fill.All<CloudVehicleResponse>();
        Fill.AssertSame(cloud, cloud.FromCloudResponse().ToCloudRequest());
    }

    [Fact]
    public void Fuel_without_a_network_code_is_sent_as_undefined()
    {
        Assert.Equal(AwnFuel.VehiclePetrol, CoreEnums.Fuel.Vps.ToAwnFuel());
        Assert.Equal(AwnFuel.Undefined, CoreEnums.Fuel.Diesel.ToAwnFuel());
    }

    [Fact]
    public void Result_keeps_its_type_and_gets_a_url_once_received()
    {
        ResultMapping.ResultUrlPrefix = "http://localhost/results/";
        var model = new ResultModel { Id = "T1", ResultId = "R1", FileName = "R1.PDF", ResultType = CoreEnums.ResultType.Pdf };

        Assert.Equal(string.Empty, model.ToResponse().ResultUrl);
        model.Received = DateTime.Now;
        var response = new UnassignedResultsModel { Results = [model] }.ToResponse().Results.Single();

        Assert.Equal(PublicEnums.ResultType.Pdf, response.ResultType);
        Assert.Equal("http://localhost/results/r1.pdf", response.ResultUrl);
    }
}
