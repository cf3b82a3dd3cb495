using System.Collections.Concurrent;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Notification;
using BRIMERIO.Plugins.Repository.Dms.LiteDb;
using BRIMERIO.Plugins.Repository.Equipment.LiteDb;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using BRIMERIO.Tests.Device;
using BRIMERIO.Tests.Repositories;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace BRIMERIO.Tests.Notification;

/// <summary>
/// Kestrel on 127.0.0.1 with the hubs, the stores and the notification services registered as
/// Program.cs does; /hook/{name} is the webhook receiver of the logins.
/// </summary>
[Collection("LiteDb")]
public class NotificationPublisherTests : IAsyncLifetime
{
    private readonly ConcurrentDictionary<string, ConcurrentBag<WebhookEvent>> _hooks = new();
    private int _failFirstCalls = 1;
    private WebApplication _app = null!;
    private HubConnection _hub = null!;
    private string _url = null!;

    public async Task InitializeAsync()
    {
        var platform = new TestPlatform();
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Logging.ClearProviders();
        builder.Services.AddSignalR();
        builder.Services.AddHttpClient<IWebhookSender, WebhookSender>();
        builder.Services.AddSingleton<BRIMERIO.Application.Interfaces.Platform.ISystemPlatform>(platform);
        builder.Services.AddLiteDbDmsRepository();
        builder.Services.AddLiteDbEquipmentRepository();
        builder.Services.AddNotificationServices();
        _app = builder.Build();
        _app.MapHub<DmsHub>("/dms/signalr");
        // The first call to a hook fails, so the webhook is delivered on its second attempt.
        _app.MapPost("/hook/{name}", (string name, WebhookEvent webhookEvent) =>
        {
            if (Interlocked.Decrement(ref _failFirstCalls) >= 0)
            {
                return Results.StatusCode(500);
            }

            _hooks.GetOrAdd(name, _ => []).Add(webhookEvent);
            return Results.Ok();
        });
        await _app.StartAsync();
        _url = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        _hub = new HubConnectionBuilder().WithUrl(_url + "/dms/signalr").Build();
        await _hub.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await _hub.DisposeAsync();
        await _app.StopAsync();
        // As BrimerioService does on stop.
        Publisher.Close();
        _app.Services.GetRequiredService<IDmsRepository>().Close();
        await _app.DisposeAsync();
    }

    private ITrackingQueue Queue => _app.Services.GetRequiredService<ITrackingContainer>().DmsTrackingQueue;
    private IDmsNotificationPublisher Publisher => _app.Services.GetRequiredService<IDmsNotificationPublisher>();

    private static SignalREvent Event(int id) => new(id, EventAction.Create, "A7", "/dms/orders/A7/positions/0", new Dictionary<string, string>());

    [Fact]
    public async Task TrackingEvent_ReachesHubClient_AndEnabledLoginsWebhook()
    {
        var logins = _app.Services.GetRequiredService<IDmsRepository>().DmsLoginRepository;
        await logins.CreateAsync(new LoginModel { Id = "S0001Lane1", NotificationIsEnabled = true, WebhookUrl = _url + "/hook/enabled" });
        await logins.CreateAsync(new LoginModel { Id = "S0002Lane2", NotificationIsEnabled = false, WebhookUrl = _url + "/hook/disabled" });
        var received = new TaskCompletionSource<SignalREvent>();
        _hub.On<SignalREvent>(NotificationPublisher<DmsHub>.HubMethod, e => received.TrySetResult(e));
        _ = Publisher;

        Queue.Enqueue(Event(7));

        Assert.Equal(7, (await received.Task.WaitAsync(TimeSpan.FromSeconds(10))).EventId);
        await DeviceHost.WaitUntil(() => _hooks.ContainsKey("enabled"));

        var webhookEvent = Assert.Single(_hooks["enabled"]);
        Assert.Equal((7, 2, "A7"), (webhookEvent.EventId, webhookEvent.Attempt, webhookEvent.ChangeId));
        Assert.False(_hooks.ContainsKey("disabled"));
    }

    [Fact]
    public async Task Queue_KeepsFlowingPast100Events()
    {
        var count = 0;
        var all = new TaskCompletionSource();
        _hub.On<SignalREvent>(NotificationPublisher<DmsHub>.HubMethod, _ => { if (Interlocked.Increment(ref count) == 250) all.TrySetResult(); });
        _ = Publisher;

        await Task.Run(() => { for (var i = 1; i <= 250; i++) Queue.Enqueue(Event(i)); }).WaitAsync(TimeSpan.FromSeconds(10));

        await all.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void Close_StopsThePublisher()
    {
        Publisher.Close();

        Queue.Enqueue(Event(1));

        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(1));
        Assert.Equal(1, Queue.Dequeue(cts.Token).EventId);
    }
}
