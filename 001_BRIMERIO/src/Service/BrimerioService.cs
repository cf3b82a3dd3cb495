/*
 * A hosted background service that first syncs the cloud connector with settings and then wakes
 * every ten seconds: every 30th tick it saves the three repositories to disk, and every 2880th
 * tick (and once just after start) it runs four cleanup use cases in sequence. A tick counter
 * drives both schedules. A one-permit semaphore is shared between the loop and the shutdown
 * handler, so the repositories are closed only after any save or cleanup in progress has finished.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Application.PluginInterfaces.Repository.Lpr;
using BRIMERIO.Application.UseCase.Dms;
using BRIMERIO.Application.UseCase.Equipment;
using BRIMERIO.Application.UseCase.History;
using BRIMERIO.Application.UseCase.Lpr;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BRIMERIO.Service
{
    public class BrimerioService : BackgroundService
    {
        private readonly IDmsRepository _dmsRepository;
        private readonly IEquipmentRepository _equipmentRepository;
        private readonly ILprRepository _lprRepository;
        private readonly IEvbeRio _dmsConnector;
        private readonly ICyletorEquipmentConnector _equipmentConnector;
        private readonly ICyletorLprConnector _lprConnector;
        private readonly ICloudConnector _cloudConnector;
        private readonly IEquipmentNotificationPublisher _equipmentNotificationPublisher;
        private readonly IDmsNotificationPublisher _dmsNotificationPublisher;
        private readonly ISystemPlatform _platform;
        private readonly ILogger<BrimerioService> _logger;
        private readonly DmsCleanup _dmsCleanup;
        private readonly EquipmentCleanup _equipmentCleanup;
        private readonly HistoryCleanup _historyCleanup;
        private readonly LprCleanup _lprCleanup;
        /// <summary>
        /// Only ever set to true here, so the start-up branch in the loop runs just on its first
        /// pass.
        /// </summary>
        private bool _running;
        /// <summary>
        /// One permit: the loop holds it during each save or cleanup, and ShutdownHandler takes it
        /// before closing the repositories.
        /// </summary>
        private readonly SemaphoreSlim _busy = new(1, 1);

        public BrimerioService(IDmsRepository dmsRepository, IEquipmentRepository equipmentRepository, ILprRepository lprRepository, IEvbeRio dmsConnector, ICyletorEquipmentConnector equipmentConnector, ICyletorLprConnector lprConnector, ICloudConnector cloudConnector, IEquipmentNotificationPublisher equipmentNotificationPublisher, IDmsNotificationPublisher dmsNotificationPublisher, ISystemPlatform platform, ILogger<BrimerioService> logger, DmsCleanup dmsCleanup, EquipmentCleanup equipmentCleanup, HistoryCleanup historyCleanup, LprCleanup lprCleanup)
        {
            _dmsRepository = dmsRepository;
            _equipmentRepository = equipmentRepository;
            _lprRepository = lprRepository;
            _dmsConnector = dmsConnector;
            _equipmentConnector = equipmentConnector;
            _lprConnector = lprConnector;
            _cloudConnector = cloudConnector;
            _equipmentNotificationPublisher = equipmentNotificationPublisher;
            _dmsNotificationPublisher = dmsNotificationPublisher;
            _platform = platform;
            _logger = logger;
            _dmsCleanup = dmsCleanup;
            _equipmentCleanup = equipmentCleanup;
            _historyCleanup = historyCleanup;
            _lprCleanup = lprCleanup;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                var counter = 0;
                _logger.LogInformation("BrimerioService is starting...");
                // Registered before the cloud sync, so a stop requested during that sync still
                // runs the shutdown sequence.
                stoppingToken.Register(ShutdownHandler);

                // Awaited once before the loop; an exception here reaches the general catch and
                // ends the process.
                await _cloudConnector.SyncWithSettings();

                while (!stoppingToken.IsCancellationRequested)
                {
                    if (!_running)
                    {
                        _logger.LogInformation("BrimerioService is now running in background.");
                        _running = true;
                        counter = 0;
                    }

                    // Throws OperationCanceledException when stopping, which ends the loop through
                    // the catch below.
                    await Task.Delay(TimeSpan.FromSeconds(10), stoppingToken);

                    // Each tick is 10 s, so 30 ticks is 300 s; counter 0 also matches, giving a
                    // first save about 10 s after start.
                    if (counter % 30 == 0) // every 5 min
                    {
                        // The shutdown handler closes the repositories only once a save or cleanup
                        // begun here has ended; after a stop none begins.
                        await _busy.WaitAsync(stoppingToken);
                        try
                        {
                            // Make a backup of the main database to the disk
                            _dmsRepository.SaveToDisk(_platform.DmsDataFile);
                            _equipmentRepository.SaveToDisk(_platform.EquipmentDataFile);
                            _lprRepository.SaveToDisk(_platform.LprDataFile);
                        }
                        catch (LiteDB.LiteException e)
                        {
                            _logger.LogError(e, "LiteDB error: {error}", e.Message);
                        }
                        catch (LockRecursionException e)
                        {
                            _logger.LogError(e, "LiteDB error: {error}", e.Message);
                        }
                        finally
                        {
                            _busy.Release();
                        }
                    }
                    // Excludes counter 0, which would match 0 % 2880; counter 1 gives a cleanup
                    // about 20 s after start, on the tick after the first save. 2880 ticks × 10 s
                    // = 28800 s = 8 h.
                    if (counter > 0)
                    {
                        if (counter % 2880 == 0 || counter == 1) // every 8 hours (and once at startup)
                        {
                            await _busy.WaitAsync(stoppingToken);
                            try
                            {
                                // Runs in sequence; if one cleanup throws, the later ones are
                                // skipped, the permit is released in finally, and the process
                                // exits through the outer catch.
                                await _dmsCleanup.RunCleanup();
                                await _equipmentCleanup.RunCleanup();
                                await _historyCleanup.RunCleanup();
                                await _lprCleanup.RunCleanup();
                            }
                            finally
                            {
                                _busy.Release();
                            }
                        }
                    }
                    counter++;
                }
                // Logged only if the loop sees the token cancelled at its condition rather than
                // inside Delay or WaitAsync.
                _logger.LogInformation("BrimerioService has stopped.");
            }
            catch (OperationCanceledException)
            {
                _logger.LogDebug("BrimerioService is cancelled...");
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "BrimerioService has stopped due to an error: {ex}", ex);
                if (ex.InnerException != null)
                {
                    _logger.LogError("Inner exception: {InnerException}", ex.InnerException);
                }
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Runs on cancellation of stoppingToken. The cloud connector is closed first and the
        /// repositories last, once the service loop has left its save or cleanup.
        /// </summary>
        private void ShutdownHandler()
        {
            _logger.LogInformation("BrimerioService is stopping...");

            _cloudConnector.Close();
            _logger.LogInformation("cloudConnector closed");

            // Connectors and publishers are closed before the permit is taken, so they close even
            // while a save or cleanup is still running.
            _dmsConnector.Close();
            _equipmentConnector.Close();
            _lprConnector.Close();

            _dmsNotificationPublisher.Close();
            _equipmentNotificationPublisher.Close();
            _logger.LogInformation("CyletorConnectors closed");

            // Blocks the thread running this callback until the loop releases the permit. The
            // loop's WaitAsync uses the already cancelled token, so it cannot take the permit
            // again once the repositories start closing.
            _busy.Wait();
            _dmsRepository.Close();
            _equipmentRepository.Close();
            _lprRepository.Close();
            _logger.LogInformation("Repositories closed");
        }
    }
}
