/*
 * Boots the web host: it picks a platform object from the process command line, points NLog at
 * that platform's log directory, and logs the resolved paths before the ASP.NET Core builder
 * exists. It then layers configuration sources, registers UI, API, authentication, rate limiting,
 * Swagger and plugin services, applies LiteDB mapper settings, and builds the middleware pipeline
 * and SignalR hubs. Only after the app is built does it load the persisted runtime settings into
 * the IRuntimeSettings singleton and reconcile certificates with endpoints before running until
 * shutdown. NLog is shut down in the finally block, so that step runs whether the run ends
 * normally, is cancelled or throws.
 */
using Asp.Versioning;
using LiteDB;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BRIMERIO.Components;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Model;
using BRIMERIO.Extensions;
using BRIMERIO.Formatters;
using BRIMERIO.Helper;
using BRIMERIO.Plugins.Authentication;
using BRIMERIO.Plugins.Authentication.Token;
using BRIMERIO.Plugins.CloudConnector;
using BRIMERIO.Plugins.Notification;
using BRIMERIO.Plugins.Repository.Dms.LiteDb;
using BRIMERIO.Plugins.Repository.Equipment.LiteDb;
using BRIMERIO.Plugins.Repository.Lpr.LiteDb;
using BRIMERIO.Plugins.CyletorDeviceLicenseRelayService;
using BRIMERIO.Plugins.EvbeRio;
using BRIMERIO.Plugins.CyletorEquipmentConnector;
using BRIMERIO.Plugins.CyletorHistoryConnector;
using BRIMERIO.Plugins.CyletorLprConnector;
using NLog;
using NLog.Web;
using BRIMERIO.Application;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.ReaderWriter;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Service;
using BRIMERIO.Services.Swagger;
using Microsoft.AspNetCore.RateLimiting;
using Swashbuckle.AspNetCore.Filters;
using Radzen;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRIMERIO
{
    /// <summary>
    /// Main program entrypoint class
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Ensures the BSON mapper is configured only once
        /// </summary>
        private static bool _bsonConfigured;

        /// <summary>
        /// Main logger
        /// </summary>
        private static Logger _logger;

        /// <summary>
        /// Program entrypoint
        /// </summary>
        /// <param name="args">Command line arguments</param>
        public static async Task Main(string[] args)
        {
            // Platform specific runtime
            var platform = Helper.PlatformFactory.GetPlatform(Environment.GetCommandLineArgs());

            // setup logging config
            GlobalDiagnosticsContext.Set("logDirectory", platform.LogDirectory);
            // The logDirectory value is set before this so that a layout in the config can read it
            // through the gdc layout renderer; the config file is optional, so a missing file does
            // not stop startup.
            _logger = LogManager
                .Setup()
                .LoadConfigurationFromFile("brimerio.nlog.config", optional: true)
                .GetCurrentClassLogger();

            // Log unhandled exceptions using the NLog singleton
            _logger.Info("---- init BRIMERIO main ----");
            // The handler only records the exception as Fatal; it does not stop the process from
            // terminating.
            AppDomain.CurrentDomain.UnhandledException += (_, eventArgs) =>
            {
                _logger.Fatal(eventArgs.ExceptionObject.ToString());
            };

            // dump setting to log
            LogSettings(platform, _logger);

            var builder = WebApplication.CreateBuilder(args);

            // Default providers are cleared so log output goes only through NLog, which UseNLog
            // registers.
            builder.Logging.ClearProviders();
            builder.Host.UseNLog();

            // Later sources override earlier keys: an environment variable overrides both JSON
            // files, and a command-line argument overrides everything; in Development the second
            // file is brimerio.appsettings.Development.json.
            builder.Configuration
                .AddJsonFile("brimerio.appsettings.json", optional: true, reloadOnChange: true)
                .AddJsonFile("brimerio.appsettings." + builder.Environment.EnvironmentName + ".json", optional: true, reloadOnChange: true)
                .AddEnvironmentVariables()
                .AddCommandLine(args);

            //Restore EndpointDefaults
            var endPointDefaultFileName = Path.Combine(platform.AppDirectory, "brimerio.endpoint.json");
            // The endpoint file is added below as non-optional, which throws if it is absent, so
            // defaults are written first when it is missing.
            if (!File.Exists(endPointDefaultFileName))
            {
                PlatformFactory.RestoreEndpointDefault(platform, false);
            }
            // reloadOnChange means edits to this file while the host runs are reread into
            // configuration.
            builder.Configuration.AddJsonFile(endPointDefaultFileName, optional: false, reloadOnChange: true);

            #region externalize service configuration

            _ = builder.Services.AddRazorComponents().AddInteractiveServerComponents();
            _ = builder.Services.AddCascadingAuthenticationState();
            // The server provider exposes the cookie-authenticated HttpContext user to interactive
            // Razor components.
            _ = builder.Services.AddScoped<Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider, Microsoft.AspNetCore.Components.Server.ServerAuthenticationStateProvider>();
            _ = builder.Services.AddCors();

            // Each of these only takes effect when the process is actually hosted by that service
            // manager, so the same build runs as a console app, a Windows service or a systemd
            // unit.
            _ = builder.Services.AddWindowsService();
            _ = builder.Services.AddSystemd();
            _ = builder.Services.AddHostedService<BrimerioService>();
            _ = builder.Services.AddApiVersioning(o =>
            {
                // A request without brimerio-api-version in the query string or header is handled as
                // version 1.0.
                o.AssumeDefaultVersionWhenUnspecified = true;
                // ReportApiVersions adds supported-version headers to responses; the combined
                // reader accepts either ?brimerio-api-version=1.0 or a header of the same name.
                o.DefaultApiVersion = new ApiVersion(1, 0);
                o.ReportApiVersions = true;
                o.ApiVersionReader = ApiVersionReader.Combine(
                    new QueryStringApiVersionReader("brimerio-api-version"),
                    new HeaderApiVersionReader("brimerio-api-version"));
            }).AddMvc();

            //Allow to use an example provider from annotated assembly
            _ = builder.Services.AddSwaggerExamplesFromAssemblies(Assembly.GetEntryAssembly());
            // Needed for the DmsHub and EquipmentHub mappings further down.
            _ = builder.Services.AddSignalR();
            _ = builder.Services.AddMvc().AddViewLocalization();

            //Localization options set here
            _ = builder.Services.AddLocalization(options => options.ResourcesPath = "Resources");

            //MVC request pipe support
            _ = builder.Services.Configure<Microsoft.AspNetCore.Mvc.ApiBehaviorOptions>(options =>
            {
                // With the automatic 400 response turned off, actions receive invalid models and
                // must check ModelState themselves.
                options.SuppressModelStateInvalidFilter = true;
            });

            _ = builder.Services.AddControllers(options =>
            {
                // PEM and XML formatters are appended after the default JSON one, and the request
                // Content-Type decides which formatter reads the body.
                options.InputFormatters.Add(new PemInputFormatter());
                options.InputFormatters.Add(new XmlInputFormatter());
            }).AddJsonOptions(opts =>
            {
                // Controller JSON writes enums as camelCase strings, so a member named ReadyState
                // becomes "readyState".
                var enumConverter = new System.Text.Json.Serialization.JsonStringEnumConverter(System.Text.Json.JsonNamingPolicy.CamelCase);
                opts.JsonSerializerOptions.Converters.Add(enumConverter);
            });

            //Configure cookie authentication
            _ = builder.Services.AddAuthentication(options =>
            {
                // All three defaults point to cookies, so an unauthenticated request to an
                // authorized endpoint is redirected to /login; no bearer scheme is registered in
                // this method.
                options.DefaultSignInScheme = "Cookies";
                options.DefaultAuthenticateScheme = "Cookies";
                options.DefaultChallengeScheme = "Cookies";
            }).AddCookie(options =>
            {
                options.LoginPath = "/login";
                // SameAsRequest sets the Secure flag only on HTTPS requests, so login also works
                // over plain HTTP; Strict keeps the cookie off cross-site requests.
                options.Cookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
                options.Cookie.HttpOnly = true;
                options.Cookie.SameSite = SameSiteMode.Strict;
            });

            _ = builder.Services.AddAuthorization();

            // Login rate limiting
            _ = builder.Services.AddRateLimiter(options =>
            {
                // No global limiter is set, so only endpoints that name LoginRateLimiter are
                // limited.
                options.RejectionStatusCode = 429; // Too Many Requests
                _ = options.AddSlidingWindowLimiter("LoginRateLimiter", opt =>
                {
                    // Ten permits per one-minute window in four 15-second segments; permits used
                    // in a segment return once it slides out a minute later, and with QueueLimit 0
                    // the eleventh request inside that minute gets 429 at once instead of waiting.
                    opt.PermitLimit = 10;
                    opt.Window = TimeSpan.FromMinutes(1);
                    opt.SegmentsPerWindow = 4; // 15-second segments
                    opt.QueueProcessingOrder = System.Threading.RateLimiting.QueueProcessingOrder.OldestFirst;
                    opt.QueueLimit = 0;
                });
            });

            _ = builder.Services.AddSwaggerGen(c =>
            {
                // The document name v1 must match the /swagger/v1/swagger.json URL used by Swagger
                // UI and ReDoc below.
                c.SwaggerDoc("v1", new()
                {
                    Title = "BRIMERIO - Next-Generation-Interface for WelteLin",
                    Version = "v1",
                    Description = "A WelteLin Web-API",
                    Contact = new()
                    {
                        Name = "milanix GmbH",
                        Email = "info@vendor.example"
                    }
                });
                c.EnableAnnotations();
                c.ExampleFilters();
                c.DocumentFilter<Swagger.CustomDocumentFilter>();
                // Declares an HTTP bearer scheme; the operation filter that follows attaches it to
                // operations.
                c.AddSecurityDefinition("bearer", new Microsoft.OpenApi.OpenApiSecurityScheme()
                {
                    Type = Microsoft.OpenApi.SecuritySchemeType.Http,
                    Description = "Standard Authorization header using the bearer scheme. Example: \"bearer {token}\"",
                    Name = "Authorization",
                    BearerFormat = "JWT",
                    In = Microsoft.OpenApi.ParameterLocation.Header,
                    Scheme = "bearer"
                });

                c.OperationFilter<Swagger.SecurityRequirementsOperationFilter>();
                c.OperationFilter<ConsumesOperationFilter>();

                // Both XML files must exist in the base directory, since IncludeXmlComments and
                // XDocument.Load throw on a missing file; they are read when the Swagger generator
                // options are first built, not at this point.
                string[] XmlDocPaths = [Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{nameof(BRIMERIO)}.xml"),
                        Path.Combine (AppDomain.CurrentDomain.BaseDirectory, $"{nameof(BRIMERIO)}.PublicModels.xml")];

                foreach (var DocPath in XmlDocPaths)
                {
                    c.IncludeXmlComments(DocPath);
                }

                // Each schema filter gets its own document, so enum and member descriptions are
                // looked up per file.
                var XmlDocuments = XmlDocPaths.Select(DocPath => XDocument.Load(DocPath)).ToList();

                foreach (var xmlDoc in XmlDocuments)
                {
                    c.SchemaFilter<Swagger.CustomXmlCommentsSchemaFilter>(new XPathDocument(xmlDoc.CreateReader()));
                    c.SchemaFilter<Swagger.DescribeEnumMembers>(xmlDoc);
                }
            });

            // Typed clients with pooled handlers that are recycled after five and two minutes, so
            // DNS changes are picked up without a restart.
            _ = builder.Services.AddHttpClient<ICloudSupport, CloudSupport>().SetHandlerLifetime(TimeSpan.FromMinutes(5));
            _ = builder.Services.AddHttpClient<IWebhookSender, WebhookSender>().SetHandlerLifetime(TimeSpan.FromMinutes(2));
            _ = builder.Services.AddApplicationServices();

            //Get AppSettings and fill model and allow it to be Singleton per interface
            _ = builder.Services.Configure<AppSettings>(builder.Configuration.GetSection("AppSettings"));
            // Copied once into a static field, so a later change to this key is not seen despite
            // reloadOnChange; a missing key gives an empty prefix.
            Application.PluginInterfaces.Mappings.ResultMapping.ResultUrlPrefix = builder.Configuration["ResultMapping:ResultUrlPrefix"] ?? string.Empty;
            // TryAdd keeps any IRuntimeSettings registered earlier, for example by
            // AddApplicationServices.
            builder.Services.TryAddSingleton<IRuntimeSettings, Model.RuntimeSettings>();
            _ = builder.Services.AddEvbeRio();
            _ = builder.Services.AddCyletorEquipmentConnector();
            _ = builder.Services.AddCyletorDeviceLicenseRelayService();
            _ = builder.Services.AddLiteDbDmsRepository();
            _ = builder.Services.AddLiteDbEquipmentRepository();
            _ = builder.Services.AddNotificationServices();
            _ = builder.Services.AddAuthenticationServices();
            _ = builder.Services.AddCloudConnector();
            _ = builder.Services.AddCyletorHistoryConnector();
            _ = builder.Services.AddCyletorLprConnector();
            _ = builder.Services.AddLiteDbLprRepository();

            _ = builder.Services.AddSingleton<CommonLocalizationService>();
            // The same platform instance used for startup logging is shared as the singleton.
            _ = builder.Services.AddSingleton<ISystemPlatform>(platform);

            builder.Services.TryAddSingleton<ICertificateHelper, CertificateHelper>();
            builder.Services.TryAddScoped<Model.TabStateModel>();
            _ = builder.Services.AddSingleton<MvvmGen.Events.IEventAggregator, MvvmGen.Events.EventAggregator>();
            _ = builder.Services.AddRadzenComponents();

            // Applies to minimal-API JSON only, with no naming policy, so enum names stay as
            // declared there, unlike the camelCase controller output.
            _ = builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter()));

            #endregion externalize service configuration

            // One-time LiteDB mapper settings
            if (!_bsonConfigured)
            {
                // Global mapper settings are applied before Build, so they are in place before any
                // repository maps documents; EmptyStringToNull false stores "" as "", and
                // WebhookHandler is left out of stored LoginModel documents.
                _bsonConfigured = true;

                BsonMapper.Global.EmptyStringToNull = false;
                _ = BsonMapper.Global.Entity<Core.Domain.LoginModel>()
                  .Ignore(x => x.WebhookHandler);
            }

            var app = builder.Build();

            app.ConfigureExceptionHandler(logger: _logger);

            // Outside Development, unhandled errors are re-executed to /Error in a new scope, and
            // HSTS headers are sent.
            if (!app.Environment.IsDevelopment())
            {
                _ = app.UseExceptionHandler("/Error", createScopeForErrors: true);
                _ = app.UseHsts();
            }

            // The predicate runs on every request, so toggling SwaggerUiEnabled takes effect
            // without a restart; ReDoc below is mapped regardless but reads the same spec URL,
            // which is served only while that setting is on.
            _ = app.UseWhen(_ =>
            {
                var settings = app.Services.GetRequiredService<IRuntimeSettings>();
                return settings.SwaggerUiEnabled;
            }, a => a.UseSwagger().UseSwaggerUI(c => c.SwaggerEndpoint("/swagger/v1/swagger.json", "BRIMERIO v1")));

            _ = app.UseReDoc(c =>
            {
                c.DocumentTitle = "BRIMERIO API Documentation";
                c.SpecUrl = "/swagger/v1/swagger.json";
            });

            // Order matters: routing runs before authentication so endpoint metadata is known,
            // JwtMiddleware runs before UseAuthentication, and the rate limiter and antiforgery
            // run after authorization.
            _ = app.UseRouting();
            _ = app.MapStaticAssets();
            _ = app.UseStaticFiles();
            _ = app.UseMiddleware<JwtMiddleware>();

            _ = app.UseAuthentication();
            _ = app.UseAuthorization();
            _ = app.UseRateLimiter();
            _ = app.UseAntiforgery();
            _ = app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

            _ = app.MapControllers();
            // Each hub is mapped twice: the plain path accepts anyone, and the /secure path
            // requires an authenticated user.
            _ = app.MapHub<DmsHub>("/dms/signalr");
            _ = app.MapHub<EquipmentHub>("/equipment/signalr");

            _ = app.MapHub<DmsHub>("/dms/secure/signalr").RequireAuthorization();
            _ = app.MapHub<EquipmentHub>("/equipment/secure/signalr").RequireAuthorization();

            try
            {
                // Load settings from file and continue to load
                IRuntimeSettings runtimeSettings = app.Services.GetRequiredService<IRuntimeSettings>();
                // Settings are loaded after Build but before RunAsync; services that already
                // resolved IRuntimeSettings hold the same singleton, which Update fills in.
                LoadSettings(platform, runtimeSettings, _logger);
                _logger.Info("---- BRIMERIO Version " + runtimeSettings.Version + " ----");

                // Check SSL CONFIG
                var certificateHelper = app.Services.GetRequiredService<ICertificateHelper>();
                _logger.Info("checking certificates");
                // Awaited before RunAsync, so certificate and endpoint changes are done before the
                // server starts listening.
                await HandleCertificates(certificateHelper, runtimeSettings);

                _logger.Info("running async");
                await app.RunAsync();
                _logger.Info("----------------\n");
            }
            catch (OperationCanceledException)
            {
                _logger.Error("Program was cancelled");
            }
            catch (Exception ex)
            {
                _logger.Error<Exception>("Stopped program because of exception: {exception}", ex);
            }
            finally
            {
                // Flushes and closes all NLog targets on every exit path.
                LogManager.Shutdown();
            }
        }

        // Helper methods

        private static void LogSettings(ISystemPlatform systemPlatform, NLog.Logger logger)
        {
            logger.Info("Platform:            {Platform} {Version} -> {SystemPlatform}",
               Environment.OSVersion.Platform,
               Environment.OSVersion.Version,
               systemPlatform.GetRunTimeInfo());
            logger.Info("AppDirectory:        {AppDirectory}", systemPlatform.AppDirectory);
            logger.Info("LogDirectory:        {LogDirectory}", systemPlatform.LogDirectory);
            logger.Info("DataDirectory:       {DataDirectory}", systemPlatform.DataDirectory);
            logger.Info("ResultsDirectoryDms: {ResultsDirectory}", systemPlatform.ResultsDirectoryDms);
            logger.Info("ResultsDirectoryEqu: {ResultsDirectory}", systemPlatform.ResultsDirectoryEquipment);
            logger.Info("DmsDataFile:         {DmsDataFile}", systemPlatform.DmsDataFile);
            logger.Info("SettingsFile:        {SettingsFile}", systemPlatform.SettingsFile);
            logger.Info("Primary IP:          {SettingsFile}", systemPlatform.PrimaryIpAddress);
            logger.Info("Hostname:            {SettingsFile}", systemPlatform.HostName);
            logger.Info("Dns Suffix:          {SettingsFile}", systemPlatform.DnsSuffix);
        }

        private static void LoadSettings(BRIMERIO.Application.Interfaces.Platform.ISystemPlatform platform, BRIMERIO.Application.Interfaces.Platform.IRuntimeSettings settings, NLog.Logger logger)
        {
            // The JSON file is read as a concrete RuntimeSettings and copied into the injected
            // instance, so holders of that instance see the new values; culture and log level are
            // applied only after Update.
            var settingsFileName = Path.Combine(platform.AppDirectory, "brimerio.settings");
            var loadedSettings = JsonReader<BRIMERIO.Model.RuntimeSettings>.ReadFromFile(settingsFileName);
            settings.Update(loadedSettings);
            BRIMERIO.Extensions.CultureExtension.UpdateCulture(settings.Language);
            BRIMERIO.Extensions.NLogLoggerExtension.UpdateLogLevel(BRIMERIO.Extensions.NLogLoggerExtension.FromString(settings.LogLevel));

            // Null-conditional, so a null logger only skips this message.
            logger?.Debug("from " + settingsFileName);
        }

        private static async Task HandleCertificates(ICertificateHelper certHelper, IRuntimeSettings settings)
        {
            // With SSL on and no certificate installed, endpoints are reconfigured, an install is
            // attempted, and on success endpoints are configured again; with SSL on, a certificate
            // installed and no update needed, only the final step runs.
            var sslEnabled = settings.SslEnabled;
            var certIsInstalled = certHelper.IsCertInstalled();
            var requiresUpdate = certHelper.WelteLinCertRequiresUpdate();

            // A mismatch in either direction, SSL on without a certificate or off with one, forces
            // an endpoint reconfiguration before any update.
            if ((sslEnabled && !certIsInstalled) || (!sslEnabled && certIsInstalled))
            {
                // reconfigure
                await certHelper.ConfigureEndpoints();
            }

            // Also reached with SSL off when no certificate exists, so an install is attempted
            // regardless of the SSL setting.
            if (!certIsInstalled || requiresUpdate)
            {
                // update or download and install
                _logger?.Info("WelteLin certificate requires update/installation");
                // The update result replaces the installed flag; false skips the final endpoint
                // configuration.
                certIsInstalled = await certHelper.UpdateWelteLinCertificate();
            }

            if (certIsInstalled)
            {
                await certHelper.ConfigureEndpoints();
            }
        }
    }
}
