using System.Net;
using System.Text;
using AxoNet.AwnCore;
using BRIMERIO.Tests.Host;

namespace BRIMERIO.Tests.Api;

/// <summary>
/// A program whose NETMAN is down: the setpoint service never connects.
/// </summary>
[Collection("Host")]
public class NetmanDownApiTests
{
    [Fact]
    public async Task DmsSetpoints_Answer503_WhileNotConnected()
    {
        using var environment = new ProgramEnvironment();
        AwnNetman.SetDown(environment.NetmanAddress, true);
        await using var factory = ProgramEnvironment.CreateFactory();
        using var client = factory.CreateClient();
        client.DefaultRequestHeaders.Authorization = new("bearer", ApiProgram.Token(factory.Services));

        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await client.GetAsync("dms/setpoints/emission/vin")).StatusCode);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await client.GetAsync("dms/setpoints/emission/vin/VIN1")).StatusCode);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await client.PutAsync("dms/setpoints/emission/vin/VIN1",
            new StringContent("<setpoint/>", Encoding.UTF8, "application/xml"))).StatusCode);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await client.DeleteAsync("dms/setpoints/emission/vin/VIN1")).StatusCode);
    }
}
