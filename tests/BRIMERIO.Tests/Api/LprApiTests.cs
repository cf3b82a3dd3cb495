using System.Net;
using System.Net.Http.Json;
using BRIMERIO.Application.PluginInterfaces.Repository.Lpr;
using BRIMERIO.Core.Domain;
using Microsoft.Extensions.DependencyInjection;

namespace BRIMERIO.Tests.Api;

/// <summary>
/// data/camera: the login behind the licence service, then (with a camera put into the store, since
/// no login passes) the camera list and the registrations.
/// </summary>
[Collection("Api")]
public class LprApiTests(ApiProgram program)
{
    [Fact]
    public async Task CameraLogin_IsRefusedByTheLicenceService_AndStoresNoCamera()
    {
        var login = new { cameraId = "CAM01", serviceId = "LPRSV00001", location = "GATE_01" };

        using var refused = await program.Client.PostAsJsonAsync("data/camera/login", login);
        using var noId = await program.Client.PostAsJsonAsync("data/camera/login", login with { cameraId = "" });

        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, noId.StatusCode);
        Assert.DoesNotContain("CAM01", (await program.GetJsonAsync("data/camera/cameras")).ToJsonString());
    }

    [Fact]
    public async Task Registrations_ArePutListedReadAndDeleted_AtAKnownCameraLocation()
    {
        await program.Services.GetRequiredService<ILprRepository>().CreateOrUpdateCameraAsync(new CameraModel
            { Id = "CAM02", Identifier = "CAM02", ServiceId = "LPRSV00001", Location = "GATE_02", CameraName = "Gate 2" });
        var client = program.Client;

        var camera = (await program.GetJsonAsync("data/camera/cameras")).AsArray().Single(c => (string?)c!["cameraId"] == "CAM02");
        Assert.Equal(("GATE_02", "Gate 2"), ((string?)camera!["location"], (string?)camera["cameraName"]));

        using var unknownLocation = await client.PutAsJsonAsync("data/camera/registrations/AB123", new { location = "GATE_99" });
        using var created = await client.PutAsJsonAsync("data/camera/registrations/AB123", new { location = "GATE_02", direction = "in", probability = "91%" });
        Assert.Equal(HttpStatusCode.BadRequest, unknownLocation.StatusCode);
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        Assert.EndsWith("data/camera/registrations/AB123", created.Headers.Location!.ToString());

        var found = (await program.GetJsonAsync("data/camera/registrations?registration=ab1&probabilityFrom=90")).AsArray().Single();
        Assert.Equal("AB123", (string?)found!["registration"]);
        Assert.Contains("AB123", (await program.GetJsonAsync("data/camera/registrations/today")).ToJsonString());
        var one = await program.GetJsonAsync("data/camera/registrations/AB123?direction=in");
        Assert.Equal("GATE_02", (string?)one["capture"]!.AsArray().Single()!["location"]);

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync("data/camera/registrations/AB123")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("data/camera/registrations/AB123")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync("data/camera/registrations/AB123")).StatusCode);
    }
}
