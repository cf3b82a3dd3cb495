using BRIMERIO.Application.PluginInterfaces.Repository.Lpr;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.Lpr.LiteDb;
using ErrorOr;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIMERIO.Tests.Repositories;

[Collection("LiteDb")]
public class LprRepositoryTests
{
    [Fact]
    public async Task Store_KeepsCapturesAcrossReopen_AndFindsOutdated()
    {
        var platform = new TestPlatform();
        int eventId;
        using (var provider = platform.Build(s => s.AddLiteDbLprRepository()))
        {
            var lpr = provider.GetRequiredService<ILprRepository>();
            await lpr.CreateOrUpdateCaptureAsync("P-1", new CaptureModel { Time = DateTime.Now, Location = "gate" });
            await lpr.CreateOrUpdateCaptureAsync("P-1", new CaptureModel { Time = DateTime.Now, Location = "gate" });
            var first = lpr.GetNextEventId();
            eventId = lpr.GetNextEventId();
            Assert.True(eventId > first);
            lpr.Close();
        }

        using (var provider = platform.Build(s => s.AddLiteDbLprRepository()))
        {
            var lpr = provider.GetRequiredService<ILprRepository>();
            Assert.Equal(2, (await lpr.GetByRegistrationAsync("P-1")).Value.Capture.Count);
            Assert.True(lpr.GetNextEventId() > eventId);
            Assert.Empty(await lpr.GetOutdatedAsync(1));
            Assert.Equal("P-1", Assert.Single(await lpr.GetOutdatedAsync(0)).Id);
            Assert.False((await lpr.DeleteByRegistrationAsync("P-1")).IsError);
            Assert.Equal(ErrorType.NotFound, (await lpr.DeleteByRegistrationAsync("P-1")).FirstError.Type);
            lpr.Close();
        }
    }
}
