using System.Net;

namespace BRIMERIO.Tests.Api;

/// <summary>
/// services/active and services/known: NETMAN's config list, filtered by id and location.
/// </summary>
[Collection("Api")]
public class ServicesApiTests(ApiProgram program)
{
    [Fact]
    public async Task Services_ActiveAreTheLoggedInOnes_KnownAlsoThoseGone()
    {
        var gone = await program.LoginAsync("AWNTP00002", "WKSTAT_002");
        await gone.DisconnectAsync();

        var device = (await program.GetJsonAsync("services/active?id=AWNTP00001")).AsArray().Single()!;
        Assert.Equal("WKSTAT_001", (string?)device["serviceLocation"]);
        Assert.Contains((await program.GetJsonAsync("services/active")).AsArray(), s => (string?)s!["serviceId"] == "NGID_00000");
        Assert.Empty((await program.GetJsonAsync("services/active?id=AWNTP00002")).AsArray());
        Assert.Equal("AWNTP00002", (string?)(await program.GetJsonAsync("services/known?loc=WKSTAT_002")).AsArray().Single()!["serviceId"]);
    }
}
