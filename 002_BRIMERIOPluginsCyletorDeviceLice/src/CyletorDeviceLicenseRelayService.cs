/*
 * Relays a manufacturer string to a remote service through a full session on each call: connect,
 * log in, send one message tagged with the Netman reference id and the Manufacturer operation, log
 * out, then disconnect. A one-slot semaphore makes callers wait so that only one session runs at a
 * time. Exceptions thrown during the session are logged and returned as a failure result instead
 * of propagating.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

namespace BRIMERIO.Plugins.CyletorDeviceLicenseRelayService;

public sealed class CyletorDeviceLicenseRelayService : ICyletorDeviceLicenseRelayService, IDisposable
{
    private IServiceFactory _serviceFactory;
    private ILogger<CyletorDeviceLicenseRelayService> _logger;
    /// <summary>
    /// One-slot semaphore, so overlapping RelayLicenseAsync calls queue here and sessions never
    /// interleave. It is released in the finally block and disposed in Dispose.
    /// </summary>
    private readonly SemaphoreSlim _lock;

    public CyletorDeviceLicenseRelayService(IServiceFactory serviceFactory, ILogger<CyletorDeviceLicenseRelayService> logger)
    {
        _serviceFactory = serviceFactory;
        _logger = logger;
        _lock = new SemaphoreSlim(1, 1);
    }

    public void Dispose()
    {
        _lock.Dispose();
    }

    public async Task<ErrorOr<Success>> RelayLicenseAsync(string manufacturer)
    {
        // Waits with no timeout or cancellation. The finally block releases the slot on every
        // exit, including the early failure return.
        await _lock.WaitAsync();
        try
        {
            IAwnAsyncService service = _serviceFactory.CreateEquipmentLicenseService();

            try
            {
                // Any exception from connect through disconnect becomes a failure result; once an
                // earlier step throws, logout is skipped and the connection is closed in the catch.
                await service.ConnectAsync(CancellationToken.None);
                await service.LoginAsync(CancellationToken.None);

                var send = AwnFactory.CreateAwnSend(null);
                send.Reference.Id = AwnReferenceId.Netman;
                send.Operation = AwnOperation.Manufacturer;
                // The manufacturer string is the whole payload of the message.
                send.Data.Data = manufacturer;

                await service.SendAsync(send, CancellationToken.None);

                await service.LogoutAsync(CancellationToken.None);
                await service.DisconnectAsync(CancellationToken.None);

                _logger.LogInformation("License for manufacturer {manufacturer} relayed to NETMAN", manufacturer);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to relay license for manufacturer {manufacturer}", manufacturer);
                // Disconnects only if the failure left the connection open, for example when login
                // or send threw after connect succeeded.
                if (service.IsConnected)
                {
                    await service.DisconnectAsync(CancellationToken.None);
                }
                // The exception text becomes the error description under the code General.Failure.
                return Error.Failure("General.Failure", ex.Message);
            }
        }
        finally
        {
            _lock.Release();
        }

        return Result.Success;
    }
}
