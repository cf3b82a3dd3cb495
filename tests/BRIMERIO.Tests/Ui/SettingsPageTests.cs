using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Bunit;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.ReaderWriter;
using BRIMERIO.Components.Pages;
using BRIMERIO.Helper;
using BRIMERIO.Model;
using BRIMERIO.Platform.Linux;
using BRIMERIO.Resources;
using BRIMERIO.Tests.Host;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using NLog.Config;
using NLog.Targets;
using Radzen;
using Radzen.Blazor;

namespace BRIMERIO.Tests.Ui;

/// <summary>
/// The settings page with the real settings, certificate helper and Linux platform in user mode
/// (its directories and certificate store below the temporary home of <see cref="ProgramEnvironment"/>).
/// The Swagger switch's effect on /swagger is covered by Host/ProgramTests.
/// </summary>
[Collection("Host")]
public sealed class SettingsPageTests : IDisposable
{
    private readonly ProgramEnvironment _environment = new();
    private readonly PlatformLinux _platform = new(true);
    private readonly RuntimeSettings _settings = new();
    private readonly BunitContext _ui = UiContext.Create();
    private readonly X509Certificate2 _certificate;
    private readonly IRenderedComponent<Settings> _page;

    public SettingsPageTests()
    {
        Directory.CreateDirectory(_platform.AppDirectory);
        using var key = RSA.Create(2048);
        _certificate = new CertificateRequest("CN=ui-test.localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30));
        using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Add(_certificate);
        }

        _ui.Services.AddSingleton<ISystemPlatform>(_platform);
        _ui.Services.AddSingleton<IRuntimeSettings>(_settings);
        _ui.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        _ui.Services.AddHttpClient();
        _ui.Services.AddSingleton<ICertificateHelper, CertificateHelper>();
        _page = _ui.Render<Settings>();
    }

    public void Dispose()
    {
        using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Remove(_certificate);
        }

        LogManager.Configuration = null;
        _ui.Dispose();
        _environment.Dispose();
    }

    [Fact]
    public async Task Save_WritesTheSettingsFileProgramReads_AndSetsTheLogLevel()
    {
        var logging = new LoggingConfiguration();
        logging.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, new NullTarget("null"));
        LogManager.Configuration = logging;

        await SelectAsync("logLevel", "Debug");
        await CheckAsync("EnableSwagger", true);
        await SaveAsync();

        var saved = JsonReader<RuntimeSettings>.ReadFromFile(Path.Combine(_platform.AppDirectory, "brimerio.settings"));
        Assert.Equal("Debug", saved.LogLevel);
        Assert.True(saved.SwaggerUiEnabled);
        Assert.True(LogManager.GetLogger("ui").IsDebugEnabled);
        _ui.JSInterop.VerifyInvoke("eval");
    }

    [Fact]
    public async Task Ssl_WritesTheHttpsEndpointForTheSelectedCertificate_AndHttpOnlyWhenDisabled()
    {
        var endpointFile = Path.Combine(_platform.AppDirectory, "brimerio.endpoint.json");
        Assert.Contains(_page.FindComponents<RadzenDropDown<string>>().Single(d => d.Instance.Name == "certList").Instance.Data.Cast<TextValue>(), c => c.Value == _certificate.Thumbprint);

        await CheckAsync("EnableSsl", true);
        await SelectAsync("certList", _certificate.Thumbprint);
        await SaveAsync();
        Assert.Contains("\"Subject\": \"ui-test.localhost\"", await File.ReadAllTextAsync(endpointFile));

        await CheckAsync("EnableSsl", false);
        await SaveAsync();
        var httpOnly = await File.ReadAllTextAsync(endpointFile);
        Assert.Contains("\"Http\"", httpOnly);
        Assert.DoesNotContain("\"Https\"", httpOnly);
    }

    [Fact]
    public async Task Upload_RefusesAPfxWithAWrongPassword()
    {
        var pfx = _certificate.Export(X509ContentType.Pfx, "right");
        await _page.InvokeAsync(() => _page.FindComponent<RadzenPassword>().Instance.ValueChanged.InvokeAsync("wrong"));
        await _page.InvokeAsync(() => _page.FindComponent<RadzenUpload>().Instance.Change.InvokeAsync(
            new UploadChangeEventArgs { Files = [new Radzen.FileInfo(new PfxFile(pfx))] }));

        _page.WaitForAssertion(() => Assert.Contains("password", _page.Find("p.text-danger b").TextContent));
        Assert.Empty(_settings.SelectedCertificateThumbprint);
    }

    private async Task SelectAsync(string name, string value)
    {
        var dropDown = _page.FindComponents<RadzenDropDown<string>>().Single(c => c.Instance.Name == name);
        await _page.InvokeAsync(() => dropDown.Instance.ValueChanged.InvokeAsync(value));
    }

    private async Task CheckAsync(string name, bool value)
    {
        var checkBox = _page.FindComponents<RadzenCheckBox<bool>>().Single(c => c.Instance.Name == name);
        await _page.InvokeAsync(() => checkBox.Instance.ValueChanged.InvokeAsync(value));
    }

    private async Task SaveAsync()
    {
        var save = _page.FindComponents<RadzenButton>().Single(b => b.Instance.Text == CommonResources.ButtonSave);
        await save.Find("button").ClickAsync(new MouseEventArgs());
    }

    private sealed class PfxFile(byte[] content) : IBrowserFile
    {
        public string Name => "other.pfx";
        public DateTimeOffset LastModified => DateTimeOffset.Now;
        public long Size => content.Length;
        public string ContentType => "application/x-pkcs12";

        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) => new BrowserStream(content);
    }

    /// <summary>
    /// Like a browser file's stream, its reads complete on another thread.
    /// </summary>
    private sealed class BrowserStream(byte[] content) : MemoryStream(content)
    {
        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            await Task.Delay(10, cancellationToken).ConfigureAwait(false);
            return Read(buffer.Span);
        }
    }
}
