// Stand-in for the cloud server BRIMERIO's cloud connector talks to (and for the certificate
// server of the host's CertificateHelper). It is not the real cloud: it keeps everything in
// memory, serves the routes the 011 CloudConnector code calls, sends CloudEvents over a
// websocket, and refuses every licence. Start: dotnet run --project stubs/CloudServer -- --urls http://127.0.0.1:5080
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;

namespace CloudServer;

public static class Program
{
    public static Task Main(string[] args) => CloudServerApp.Build(args).RunAsync();
}

/// <summary>
/// Builds the stand-in. Settings (command line or appsettings, section CloudServer): User and
/// Password (Basic credentials the brimerio/* data routes and the user checks require; none set =
/// any accepted), Mode (CloudMode, default CloudDms), Data (CloudData, default All), Tasks
/// (comma list) and DeviceLocation for the device info, UpdateVersion and UpdateDownloadUrl for
/// the update info (default: the version the stand-in is built with, so a build of the same
/// sources is up to date).
/// </summary>
public static class CloudServerApp
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web);

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));
        var app = builder.Build();
        var config = app.Configuration.GetSection("CloudServer");
        var store = new ConcurrentDictionary<string, (byte[] Body, string ContentType)>();
        var devices = new ConcurrentDictionary<Guid, Device>();
        var eventId = 0;
        var issuerPfx = new Lazy<byte[]>(() =>
        {
            using var issuer = CreateIssuer();
            return issuer.Export(X509ContentType.Pfx);
        });

        bool Authorized(HttpContext context)
        {
            var user = config["User"];
            if (string.IsNullOrEmpty(user))
                return true;
            var header = context.Request.Headers.Authorization.ToString();
            return header == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{config["Password"]}"));
        }

        app.UseWebSockets();
        app.Use(async (context, next) =>
        {
            var open = new[] { "/brimerio/health", "/brimerio/hotline", "/brimerio/legal", "/brimerio/usage" };
            if (context.Request.Path.StartsWithSegments("/brimerio") && !open.Contains(context.Request.Path.Value) && !Authorized(context))
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                await context.Response.WriteAsync("invalid credentials");
                return;
            }
            await next();
        });

        app.MapGet("/brimerio/health", () => Results.Json(new
        {
            IsHealthy = true,
            Mode = Enum.Parse<CloudMode>(config["Mode"] ?? nameof(CloudMode.CloudDms)),
            Data = Enum.Parse<CloudData>(config["Data"] ?? nameof(CloudData.All)),
            Version = "1.0-standin",
            ProviderName = "Cloud stand-in"
        }, Options));
        app.MapGet("/brimerio/hotline", () => "+00 0000 000000");
        app.MapGet("/brimerio/legal", (HttpRequest request) => $"{request.Scheme}://{request.Host}/privacy");
        app.MapPost("/brimerio/license", () => Results.Text("licence refused: the stand-in refuses every licence", statusCode: StatusCodes.Status403Forbidden));
        app.MapGet("/brimerio/deviceinfo", () => Results.Json(new
        {
            Tasks = (config["Tasks"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries),
            DeviceLocation = config["DeviceLocation"] ?? string.Empty
        }, Options));
        app.MapGet("/brimerio/notification", () => Results.Ok());
        app.MapPost("/brimerio/usage", async (HttpRequest request) =>
        {
            using var reader = new StreamReader(request.Body);
            store[$"usage/{Guid.NewGuid()}"] = (Encoding.UTF8.GetBytes(await reader.ReadToEndAsync()), "application/json");
            return Results.Ok();
        });

        // The device keeps this websocket open; the stand-in sends CloudEvents and reads the answers.
        app.Map("/brimerio/events", async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }
            var device = new Device(await context.WebSockets.AcceptWebSocketAsync());
            var id = Guid.NewGuid();
            devices[id] = device;
            try
            {
                await device.ReceiveAsync();
            }
            finally
            {
                devices.TryRemove(id, out _);
            }
        });

        // Sends {action, changeId} as a CloudEvent to every connected device and returns their answers.
        app.MapPost("/push", async (PushRequest push) =>
        {
            var cloudEvent = new CloudEvent(Interlocked.Increment(ref eventId), push.Action, push.ChangeId);
            var answers = await Task.WhenAll(devices.Values.Select(d => d.SendAsync(cloudEvent)));
            return Results.Json(answers.OfType<CloudEventResponse>(), Options);
        });
        app.MapGet("/devices", () => devices.Count);

        // Update server: the newest release the status page compares the running version with.
        app.MapGet("/netman++/netmanplusplus-update-info.json", (HttpRequest request) => Results.Json(new
        {
            Version = config["UpdateVersion"] ?? typeof(CloudMode).Assembly.GetName().Version!.ToString(),
            DownloadUrl = config["UpdateDownloadUrl"] ?? $"{request.Scheme}://{request.Host}/download"
        }, Options));

        // In-memory data of the cloud: PUT stores (a multipart result as its request and its file),
        // GET returns an item or the items one level below, DELETE removes an item and what is below it.
        app.MapPut("/brimerio/{**path}", async (HttpRequest request, string path) =>
        {
            var key = "brimerio/" + path;
            if (request.HasFormContentType)
            {
                var form = await request.ReadFormAsync();
                store[key] = (Encoding.UTF8.GetBytes(form["request"].ToString()), "application/json");
                if (form.Files["file"] is { } file)
                {
                    using var stream = new MemoryStream();
                    await file.CopyToAsync(stream);
                    store[key + "/file"] = (stream.ToArray(), "application/octet-stream");
                }
            }
            else
            {
                using var stream = new MemoryStream();
                await request.Body.CopyToAsync(stream);
                store[key] = (stream.ToArray(), request.ContentType ?? "application/json");
            }
            return Results.Ok();
        });
        app.MapGet("/brimerio/{**path}", (string path) =>
        {
            var key = "brimerio/" + path.TrimEnd('/');
            if (store.TryGetValue(key, out var item))
                return Results.Bytes(item.Body, item.ContentType);

            var children = store
                .Where(e => e.Key.StartsWith(key + "/") && !e.Key[(key.Length + 1)..].Contains('/') && e.Value.ContentType.StartsWith("application/json"))
                .OrderBy(e => e.Key)
                .Select(e => JsonDocument.Parse(e.Value.Body).RootElement)
                .ToList();
            // The lists the cloud code reads are answered even when empty.
            string[] lists = ["vehicles", "owners", "orders", "positions"];
            return children.Count > 0 || lists.Contains(key[(key.LastIndexOf('/') + 1)..]) ? Results.Json(children) : Results.NotFound();
        });
        app.MapDelete("/brimerio/{**path}", (string path) =>
        {
            var key = "brimerio/" + path;
            var removed = store.Keys.Where(k => k == key || k.StartsWith(key + "/")).Count(k => store.TryRemove(k, out _));
            return removed > 0 ? Results.Ok() : Results.NotFound();
        });

        // Certificate server: a certificate for the host name asked for, issued by the stand-in's
        // "WelteLin" issuer, as PFX without password.
        app.MapGet("/certificates/{hostName}", (string hostName) =>
        {
            using var ca = X509CertificateLoader.LoadPkcs12(issuerPfx.Value, null);
            using var key = RSA.Create(2048);
            var request = new CertificateRequest($"CN={hostName}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddDnsName(hostName);
            request.CertificateExtensions.Add(san.Build());
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
            using var signed = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), RandomNumberGenerator.GetBytes(16));
            using var withKey = signed.CopyWithPrivateKey(key);
            return Results.File(withKey.Export(X509ContentType.Pfx), "application/x-pkcs12", $"{hostName}.pfx");
        });

        return app;
    }

    private static X509Certificate2 CreateIssuer()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=WelteLin Stand-in CA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
    }

    public record PushRequest(CloudAction Action, string ChangeId);

    /// <summary>
    /// A connected device: answers are matched to the sent events by EventId.
    /// </summary>
    private sealed class Device(WebSocket socket)
    {
        private readonly ConcurrentDictionary<int, TaskCompletionSource<CloudEventResponse>> _pending = new();
        private readonly SemaphoreSlim _send = new(1, 1);

        public async Task<CloudEventResponse?> SendAsync(CloudEvent cloudEvent)
        {
            var answer = _pending[cloudEvent.EventId] = new(TaskCreationOptions.RunContinuationsAsynchronously);
            await _send.WaitAsync();
            try
            {
                await socket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(cloudEvent, Options), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            finally
            {
                _send.Release();
            }
            try
            {
                return await answer.Task.WaitAsync(TimeSpan.FromSeconds(30));
            }
            catch (TimeoutException)
            {
                return null;
            }
            finally
            {
                _pending.TryRemove(cloudEvent.EventId, out _);
            }
        }

        public async Task ReceiveAsync()
        {
            var buffer = new byte[8192];
            while (socket.State == WebSocketState.Open)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult received;
                try
                {
                    do
                    {
                        received = await socket.ReceiveAsync(buffer, CancellationToken.None);
                        if (received.MessageType == WebSocketMessageType.Close)
                        {
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "closed", CancellationToken.None);
                            return;
                        }
                        message.Write(buffer, 0, received.Count);
                    } while (!received.EndOfMessage);
                }
                catch (WebSocketException)
                {
                    return;
                }

                var response = JsonSerializer.Deserialize<CloudEventResponse>(message.ToArray(), Options);
                if (response is not null && _pending.TryGetValue(response.EventId, out var answer))
                    answer.TrySetResult(response);
            }
        }
    }
}
