using System.Net.Http.Headers;
using System.Text;
using ErrorOr;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Application.ReaderWriter;
using BRIMERIO.Core.Enums;
using BRIMERIO.Core.Model;

namespace BRIMERIO.Plugins.CloudConnector;

public static class CloudConnectorRegistration
{
    /// <summary>
    /// One CloudConnector serves as ICloudConnector and as ICloudExport.
    /// </summary>
    public static IServiceCollection AddCloudConnector(this IServiceCollection services)
    {
        services.AddHttpClient();
        services.TryAddSingleton<CloudConnector>();
        services.TryAddSingleton<ICloudConnector>(sp => sp.GetRequiredService<CloudConnector>());
        services.TryAddSingleton<ICloudExport>(sp => sp.GetRequiredService<CloudConnector>());

        return services;
    }
}

/// <summary>
/// Keeps one CloudService per cloud in the runtime settings and fans exports out to all of them.
/// The connectors registered here are handed to every service, also to those started later.
/// </summary>
public class CloudConnector : ICloudConnector, ICloudExport
{
    private readonly IRuntimeSettings _settings;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ICloudSupport _cloudSupport;
    private readonly IDmsRepository _dmsRepository;
    private readonly IEquipmentRepository _repository;
    private readonly ISystemPlatform _platform;
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger<CloudConnector> _logger;
    private readonly Dictionary<string, CloudService> _services = new();
    private readonly SemaphoreSlim _syncLock = new(1, 1);
    private IEvbeRio? _dmsConnector;
    private ICyletorEquipmentConnector? _equipmentConnector;

    public CloudConnector(IRuntimeSettings settings, IHttpClientFactory httpClientFactory, ICloudSupport cloudSupport,
        IDmsRepository dmsRepository, IEquipmentRepository repository, ISystemPlatform platform, ILoggerFactory loggerFactory)
    {
        _settings = settings;
        _httpClientFactory = httpClientFactory;
        _cloudSupport = cloudSupport;
        _dmsRepository = dmsRepository;
        _repository = repository;
        _platform = platform;
        _loggerFactory = loggerFactory;
        _logger = loggerFactory.CreateLogger<CloudConnector>();
    }

    /// <summary>
    /// The clouds of the settings; a running service updates the State of its entry.
    /// </summary>
    public Task<IEnumerable<CloudApi>> GetCloudApis() => Task.FromResult<IEnumerable<CloudApi>>(_settings.CloudApis.ToList());

    public Task<ICloudService> GetService(string id)
    {
        lock (_services)
            return Task.FromResult<ICloudService>(_services.GetValueOrDefault(id)!);
    }

    /// <summary>
    /// Stops the services whose cloud left the settings, restarts those whose url or user changed
    /// and starts one for each new cloud.
    /// </summary>
    public async Task<ErrorOr<Success>> SyncWithSettings()
    {
        var errors = new List<Error>();
        await _syncLock.WaitAsync();
        try
        {
            List<KeyValuePair<string, CloudService>> running;
            lock (_services)
                running = _services.ToList();
            foreach (var (id, service) in running)
            {
                var cloudApi = _settings.CloudApis.FirstOrDefault(c => c.Id == id);
                if (cloudApi is not null && cloudApi.Url == service.Configuration.Url && cloudApi.User == service.Configuration.User)
                    continue;

                _logger.LogInformation("{url}: stopping cloud service", service.Configuration.Url);
                lock (_services)
                    _services.Remove(id);
                await service.Close();
            }

            foreach (var cloudApi in _settings.CloudApis)
            {
                CloudService? service;
                lock (_services)
                    _services.TryGetValue(cloudApi.Id, out service);
                if (service is not null && ReferenceEquals(service.Configuration, cloudApi))
                    continue;

                if (service is null)
                {
                    var created = CreateService(cloudApi);
                    if (created.IsError)
                    {
                        errors.AddRange(created.Errors);
                        continue;
                    }

                    service = created.Value;
                    lock (_services)
                        _services[cloudApi.Id] = service;
                    _logger.LogInformation("{url}: starting cloud service", cloudApi.Url);
                }

                var result = await service.ReconfigureAsync(cloudApi);
                if (result.IsError)
                    errors.AddRange(result.Errors);
            }
        }
        finally
        {
            _syncLock.Release();
        }

        return errors.Count > 0 ? errors : Result.Success;
    }

    public async Task SaveSettings()
    {
        await JsonWriter<IRuntimeSettings>.WriteToFileCamelCaseAsync(_settings, _platform.SettingsFile);
    }

    public void Close()
    {
        List<CloudService> services;
        lock (_services)
        {
            services = _services.Values.ToList();
            _services.Clear();
        }

        // Closed off the caller's synchronization context, which this wait blocks.
        Task.Run(() => Task.WhenAll(services.Select(s => s.Close()))).Wait(TimeSpan.FromSeconds(10));
    }

    public void EnqueueDelete(CloudDeleteAction action) => ForEachService(s => s.EnqueueDelete(action));
    public void EnqueuePut(CloudPutAction action) => ForEachService(s => s.EnqueuePut(action));
    public void EnqueueEquipmentPut(CloudPutAction action) => ForEachService(s => s.EnqueueEquipmentPut(action));
    public void EnqueueDmsPut(CloudPutAction action) => ForEachService(s => s.EnqueueDmsPut(action));
    public void EnqueueOnlyExportPut(CloudPutAction action) => ForEachService(s => s.EnqueueOnlyExportPut(action));

    public void RegisterEquipmentConnector(ICyletorEquipmentConnector connector)
    {
        _equipmentConnector = connector;
        ForEachService(s => s.RegisterEquipmentConnector(connector));
    }

    public void RegisterDmsConnector(IEvbeRio connector)
    {
        _dmsConnector = connector;
        ForEachService(s => s.RegisterDmsConnector(connector));
    }

    private void ForEachService(Action<CloudService> action)
    {
        lock (_services)
        {
            foreach (var service in _services.Values)
                action(service);
        }
    }

    private ErrorOr<CloudService> CreateService(CloudApi cloudApi)
    {
        if (!Uri.TryCreate(cloudApi.Url.EndsWith('/') ? cloudApi.Url : cloudApi.Url + "/", UriKind.Absolute, out var baseAddress))
        {
            _logger.LogError("{url}: cloud url is not valid", cloudApi.Url);
            cloudApi.State = CloudState.UrlNotValid;
            return Error.Validation(description: $"Cloud url '{cloudApi.Url}' is not valid");
        }

        // The cloud password is kept in the credential manager under url and user.
        var httpClient = _httpClientFactory.CreateClient(nameof(CloudService));
        httpClient.BaseAddress = baseAddress;
        if (!string.IsNullOrEmpty(cloudApi.User))
        {
            var password = _platform.CredentialManager.GetCredential(cloudApi.Url, cloudApi.User);
            if (password.IsError)
                _logger.LogWarning("{url}: no password stored for user {user}", cloudApi.Url, cloudApi.User);
            else
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes($"{cloudApi.User}:{password.Value}")));
        }

        var service = new CloudService(cloudApi, httpClient, _cloudSupport, _dmsRepository, _repository, _platform,
            _loggerFactory.CreateLogger<CloudService>());
        if (_dmsConnector is not null)
            service.RegisterDmsConnector(_dmsConnector);
        if (_equipmentConnector is not null)
            service.RegisterEquipmentConnector(_equipmentConnector);
        return service;
    }
}
