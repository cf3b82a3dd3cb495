using System.Net;
using System.Runtime.Versioning;
using System.Text.Json;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Core.Enums;
using BRIMERIO.Helper;
using BRIMERIO.Model;
using BRIMERIO.Platform.Linux;
using BRIMERIO.Tests.Cloud;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace BRIMERIO.Tests.Host;

[CollectionDefinition("Host", DisableParallelization = true)]
public class HostCollection
{
}

[Collection("Host")]
public class ProgramTests : IDisposable
{
    private readonly ProgramEnvironment _environment = new();

    public void Dispose() => _environment.Dispose();

    [Theory]
    [InlineData(true, HttpStatusCode.OK)]
    [InlineData(false, HttpStatusCode.NotFound)]
    public async Task SavedSettings_SwitchTheSwaggerDocument(bool swaggerUiEnabled, HttpStatusCode expected)
    {
        Directory.CreateDirectory(_environment.AppDirectory);
        var settings = new RuntimeSettings { SwaggerUiEnabled = swaggerUiEnabled, CleanupDaysOrders = 7 };
        await File.WriteAllTextAsync(Path.Combine(_environment.AppDirectory, "brimerio.settings"),
            JsonSerializer.Serialize(settings, new JsonSerializerOptions(JsonSerializerDefaults.Web)));

        await using var factory = ProgramEnvironment.CreateFactory();
        using var response = await factory.CreateClient().GetAsync("/swagger/v1/swagger.json");

        Assert.Equal(expected, response.StatusCode);
        Assert.Equal(7, factory.Services.GetRequiredService<IRuntimeSettings>().CleanupDaysOrders);
    }

    [Fact]
    public async Task FirstStart_CreatesItsFiles_AndStopClosesTheStores()
    {
        string log;
        await using (var factory = ProgramEnvironment.CreateFactory())
        {
            using var response = await factory.CreateClient().GetAsync("/api-docs");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // a stop before the background service runs would skip its shutdown handler
            Assert.Contains("BrimerioService is now running in background.", await ReadLogUntilAsync("BrimerioService is now running in background."));

            // stopped as Ctrl+C stops it; Main logs its last line once the host has stopped
            factory.Services.GetRequiredService<IHostApplicationLifetime>().StopApplication();
            log = await ReadLogUntilAsync("----------------");
        }

        Assert.Contains("Repositories closed", log);

        // the default endpoint file is copied into the app directory, HTTP only
        var endpoints = await File.ReadAllTextAsync(Path.Combine(_environment.AppDirectory, "brimerio.endpoint.json"));
        Assert.Contains("http://*:23235", endpoints);
        Assert.DoesNotContain("Https", endpoints);
    }

    [Fact]
    [UnsupportedOSPlatform("windows")]
    public async Task StopDuringTheSave_ClosesTheStoresOnceTheSaveHasEnded()
    {
        var platform = new SavingPlatform();
        await using var factory = ProgramEnvironment.CreateFactory().WithWebHostBuilder(b => b.ConfigureServices(s => s.AddSingleton<ISystemPlatform>(platform)));
        factory.CreateClient().Dispose();
        await ReadLogUntilAsync("BrimerioService is now running in background.");
        platform.Hold = true;
        // the service loop's first save, 10 s after it starts, reads the DMS data file's name
        Assert.True(platform.Saving.Wait(TimeSpan.FromSeconds(30)));

        factory.Services.GetRequiredService<IHostApplicationLifetime>().StopApplication();
        await ReadLogUntilAsync("CyletorConnectors closed");
        await Task.Delay(500);
        Assert.DoesNotContain("Repositories closed", _environment.ReadLog());

        platform.Saved.Set();
        var log = await ReadLogUntilAsync("----------------");
        Assert.Contains("Repositories closed", log);
        Assert.DoesNotContain("BrimerioService has stopped due to an error", log);
    }

    [Fact]
    public async Task SslEnabled_InstallsTheWelteLinCertificate_AndWritesTheHttpsEndpoint()
    {
        await using var certificateServer = await CloudConnectorTests.StartCloudAsync();
        Environment.SetEnvironmentVariable("CertificateServer__Url", CloudConnectorTests.Address(certificateServer));
        Directory.CreateDirectory(_environment.AppDirectory);
        await File.WriteAllTextAsync(Path.Combine(_environment.AppDirectory, "brimerio.settings"), """{ "sslEnabled": true }""");

        await using var factory = ProgramEnvironment.CreateFactory();
        factory.CreateClient().Dispose();

        var certificateHelper = factory.Services.GetRequiredService<ICertificateHelper>();
        Assert.Equal(CertificateStatus.AutoCert, certificateHelper.CertificateStatus);
        var endpoints = await File.ReadAllTextAsync(Path.Combine(_environment.AppDirectory, "brimerio.endpoint.json"));
        Assert.Contains("https://*:23236", endpoints);
        Assert.Contains($"\"Subject\": \"{certificateHelper.SelectedCertificateHostname}\"", endpoints);
        // the selection is saved, so the next start finds the certificate installed
        Assert.Contains(certificateHelper.SelectedCertificate!.Thumbprint, await File.ReadAllTextAsync(Path.Combine(_environment.AppDirectory, "brimerio.settings")));
    }

    private async Task<string> ReadLogUntilAsync(string text)
    {
        var log = string.Empty;
        for (var i = 0; i < 300 && !log.Contains(text); i++)
        {
            await Task.Delay(100);
            log = _environment.ReadLog();
        }

        return log;
    }

    /// <summary>The program's platform, whose DMS data file name waits, once held, until the test lets the save go on.</summary>
    [UnsupportedOSPlatform("windows")]
    private sealed class SavingPlatform() : PlatformLinux(true), ISystemPlatform
    {
        public bool Hold { get; set; }
        public ManualResetEventSlim Saving { get; } = new();
        public ManualResetEventSlim Saved { get; } = new();

        public new string DmsDataFile
        {
            get
            {
                if (Hold)
                {
                    Saving.Set();
                    Saved.Wait();
                }

                return base.DmsDataFile;
            }
            set => base.DmsDataFile = value;
        }
    }
}
