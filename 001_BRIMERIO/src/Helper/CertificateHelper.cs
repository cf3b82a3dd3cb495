using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Serialization;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.ReaderWriter;
using BRIMERIO.Core.Enums;
using BRIMERIO.Extensions;
using BRIMERIO.Model;

namespace BRIMERIO.Helper;

/// <summary>
/// Works on the "My" store of the platform's store location. The selected certificate is the one
/// whose thumbprint the settings hold; the WelteLin certificate comes from the certificate server
/// named by the setting CertificateServer:Url (GET certificates/{host name}, a PFX without
/// password).
/// </summary>
public class CertificateHelper : ICertificateHelper
{
    /// <summary>
    /// A WelteLin certificate is renewed when it expires within this many days.
    /// </summary>
    private const int RenewDays = 30;

    private static readonly JsonSerializerOptions EndpointJsonOptions = new()
    {
        WriteIndented = true,
        // A missing Https section must stay absent: Kestrel reads an empty endpoint as one
        // without a URL.
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    private readonly ISystemPlatform _platform;
    private readonly IRuntimeSettings _settings;
    private readonly IConfiguration _configuration;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<CertificateHelper> _logger;

    public CertificateHelper(ISystemPlatform platform, IRuntimeSettings settings, IConfiguration configuration,
        IHttpClientFactory httpClientFactory, ILogger<CertificateHelper> logger)
    {
        _platform = platform;
        _settings = settings;
        _configuration = configuration;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    public CertificateStatus CertificateStatus => _settings.CertificateStatus;

    public X509Certificate2? SelectedCertificate
    {
        get
        {
            if (string.IsNullOrEmpty(_settings.SelectedCertificateThumbprint))
            {
                return null;
            }

            using var store = OpenStore(OpenFlags.ReadOnly);
            return store.Certificates
                .Find(X509FindType.FindByThumbprint, _settings.SelectedCertificateThumbprint, false)
                .FirstOrDefault();
        }
    }

    public string SelectedCertificateHostname =>
        SelectedCertificate?.GetNameInfo(X509NameType.SimpleName, forIssuer: false) ?? string.Empty;

    /// <summary>
    /// The certificates that can serve HTTPS (those with a private key); Value is the thumbprint.
    /// </summary>
    public IEnumerable<TextValue> Certificates
    {
        get
        {
            using var store = OpenStore(OpenFlags.ReadOnly);
            return store.Certificates
                .Where(c => c.HasPrivateKey)
                .Select(c => new CertificateWrapper(c))
                .Select(c => new TextValue(c.Thumbprint, c.ToString()))
                .ToList();
        }
    }

    public bool IsCertInstalled() => SelectedCertificate is not null;

    public bool WelteLinCertRequiresUpdate()
    {
        var certificate = SelectedCertificate;
        return certificate is not null && certificate.IsWelteLinCert() && certificate.NotAfter < DateTime.Now.AddDays(RenewDays);
    }

    /// <summary>
    /// Writes brimerio.endpoint.json: HTTP and HTTPS with the selected certificate while SSL is
    /// enabled and that certificate is in the store, otherwise HTTP only.
    /// </summary>
    public async Task ConfigureEndpoints()
    {
        var certificate = SelectedCertificate;
        EndpointConfig endpointConfig;
        if (_settings.SslEnabled && certificate is not null)
        {
            endpointConfig = EndpointConfig.CreateWithHttps(certificate.GetNameInfo(X509NameType.SimpleName, forIssuer: false));
            endpointConfig.Kestrel.Endpoints.Https.Certificate.Location = _platform.StoreLocation.ToString();
        }
        else
        {
            endpointConfig = EndpointConfig.CreateOnlyHttp();
        }

        var endpointFile = Path.Combine(_platform.AppDirectory, "brimerio.endpoint.json");
        _logger.LogInformation("writing {File}, https: {Https}", endpointFile, endpointConfig.Kestrel.Endpoints.Https is not null);
        await File.WriteAllTextAsync(endpointFile, JsonSerializer.Serialize(endpointConfig, EndpointJsonOptions));
    }

    /// <summary>
    /// Fetches a certificate for this host from the certificate server and installs it; the outcome
    /// is kept in CertificateStatus.
    /// </summary>
    public async Task<bool> UpdateWelteLinCertificate()
    {
        var hostName = new IdnMapping().GetAscii(_platform.DnsSuffix.Length > 0
            ? $"{_platform.HostName}.{_platform.DnsSuffix}"
            : _platform.HostName);

        byte[] pfx;
        try
        {
            var serverUrl = new Uri(_configuration["CertificateServer:Url"] ?? string.Empty);
            using var client = _httpClientFactory.CreateClient();
            using var response = await client.GetAsync(new Uri(serverUrl, "certificates/" + Uri.EscapeDataString(hostName)));
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("certificate server answered {Status}", response.StatusCode);
                _settings.CertificateStatus = CertificateStatus.CanNotDownloadCertificate;
                return false;
            }

            pfx = await response.Content.ReadAsByteArrayAsync();
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or UriFormatException)
        {
            _logger.LogError("certificate server not reachable: {Message}", ex.Message);
            _settings.CertificateStatus = CertificateStatus.CanNotAccessCertServer;
            return false;
        }

        try
        {
            using var certificate = X509CertificateLoader.LoadPkcs12(pfx, null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
            await InstallCert(certificate);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError("certificate not installed: {Message}", ex.Message);
            _settings.CertificateStatus = CertificateStatus.CertDidNotInstall;
            return false;
        }
    }

    /// <summary>
    /// Adds the certificate to the store, selects it and saves the settings, so the selection
    /// holds after a restart.
    /// </summary>
    public async Task InstallCert(X509Certificate2 certificate)
    {
        using (var store = OpenStore(OpenFlags.ReadWrite))
        {
            store.Add(certificate);
        }

        _settings.SelectedCertificateThumbprint = certificate.Thumbprint;
        _settings.CertificateStatus = certificate.IsWelteLinCert() ? CertificateStatus.AutoCert : CertificateStatus.OtherCert;
        await JsonWriter<IRuntimeSettings>.WriteToFileCamelCaseAsync(_settings, _platform.SettingsFile);
        _logger.LogInformation("installed certificate {Subject} ({Thumbprint})", certificate.Subject, certificate.Thumbprint);
    }

    private X509Store OpenStore(OpenFlags flags)
    {
        var store = new X509Store(StoreName.My, _platform.StoreLocation);
        store.Open(flags);
        return store;
    }
}
