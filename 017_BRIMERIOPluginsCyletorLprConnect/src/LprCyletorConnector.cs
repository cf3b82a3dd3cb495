/*
 * Keeps a long-lived session open to an LPR messaging service and sends registration updates and
 * deletions through it. The constructor starts a background loop that connects, logs in and keeps
 * receiving until the lifetime token is cancelled. After a failed connect or an error, the loop
 * retries every 20 seconds. The loop and Close share the _isConnected flag to decide whether
 * logout and disconnect still need to run. Send and delete calls build a message from the
 * service's DId and DLoc values and return an ErrorOr result instead of throwing.
 */
using System.Text.Json;
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Plugins.CyletorLprConnector;

public class LprCyletorConnector : ICyletorLprConnector
{
    private readonly IAwnAsyncService _lprService;
    private readonly ILogger<LprCyletorConnector> _logger;
    private bool _isConnected;
    private readonly CancellationTokenSource _lifeTimeTokenSource;
    private readonly Task _connectionTask;

    public LprCyletorConnector(IServiceFactory serviceFactory, ILogger<LprCyletorConnector> logger)
    {
        _logger = logger;
        _lprService = serviceFactory.CreateLprRegistrationService();
        _lifeTimeTokenSource = new CancellationTokenSource();
        // The token source is created before the loop starts, so the loop always has a token. The
        // loop runs on the thread pool and is not awaited here, so construction returns before any
        // connection exists.
        _connectionTask = Task.Run(() => ConnectionTask(_lifeTimeTokenSource.Token));
    }

    /// <summary>
    /// True only from a completed login until the loop logs out, or until it clears the flag after
    /// an error.
    /// </summary>
    public bool LprIsConnected => _isConnected;

    public void Close()
    {
        // Cancelling first stops the receive loop, which logs out and disconnects; once it has ended,
        // logout and disconnect run here only if it did not get to them.
        _lifeTimeTokenSource?.Cancel();
        try
        {
            // WaitAny gives up after 10 seconds while the loop may still be running. It does not
            // throw when the loop ends cancelled or faulted.
            Task.WaitAny([_connectionTask], TimeSpan.FromSeconds(10));
            if (_isConnected)
            {
                _lprService.LogoutAsync().GetAwaiter().GetResult();
                _lprService.DisconnectAsync().GetAwaiter().GetResult();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error closing LPR CYLETOR connector");
        }
    }

    public async Task<ErrorOr<Created>> SendLprCapture(string registration, CaptureModel capture)
    {
        try
        {
            var awnMessage = AwnFactory.CreateAwnSend();
            // The registration is both the message reference and part of the JSON body.
            awnMessage.Reference.SetIdAndReference(AwnReferenceId.Attribute, registration);
            awnMessage.Operation = AwnOperation.Update;
            awnMessage.Header.DId = _lprService.DId;
            awnMessage.Header.DLoc = _lprService.DLoc;
            awnMessage.Header.Time = new AwnDateTime(capture.Time);
            awnMessage.Header.Version = "0300";
            awnMessage.Header.Id = AwnHeaderId.Lpr;

            // The anonymous type's property names become the JSON keys, so the body reads
            // {"registration":...,"capture":{...}}, with capture serialized by its public
            // properties.
            var data = new { registration, capture };
            awnMessage.Data.Data = JsonSerializer.Serialize(data);

            // CancellationToken.None means a send already in progress is not interrupted by Close.
            // Any exception is turned into a General.Failure error below rather than reaching the
            // caller.
            await _lprService.SendAsync(awnMessage, true, CancellationToken.None);
            _logger.LogDebug("Sent LPR capture for registration {registration} to NETMAN", registration);
            return Result.Created;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to send LPR capture for registration {registration}", registration);
            return Error.Failure("General.Failure", $"Failed to send LPR capture: {ex.Message}");
        }
    }

    /// <summary>
    /// Builds the same header and reference as a capture update, but with the Delete operation, a
    /// body holding only the registration, and captureTime as the header time.
    /// </summary>
    public async Task<ErrorOr<Deleted>> DeleteLprRegistration(string registration, DateTime captureTime)
    {
        try
        {
            var awnMessage = AwnFactory.CreateAwnSend();
            awnMessage.Reference.SetIdAndReference(AwnReferenceId.Attribute, registration);
            awnMessage.Operation = AwnOperation.Delete;

            var data = new { registration };
            awnMessage.Data.Data = JsonSerializer.Serialize(data);

            awnMessage.Header.DId = _lprService.DId;
            awnMessage.Header.DLoc = _lprService.DLoc;
            awnMessage.Header.Time = new AwnDateTime(captureTime);
            awnMessage.Header.Version = "0300";
            awnMessage.Header.Id = AwnHeaderId.Lpr;

            await _lprService.SendAsync(awnMessage, true, CancellationToken.None);
            _logger.LogDebug("Sent LPR deletion for registration {registration} to NETMAN", registration);
            return Result.Deleted;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to send LPR deletion for registration {registration}", registration);
            return Error.Failure("General.Failure", $"Failed to delete LPR registration: {ex.Message}");
        }
    }

    private async Task ConnectionTask(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                // A false result skips the session and falls through to the 20-second delay before
                // the next attempt.
                if (await _lprService.ConnectAsync(token))
                {
                    _logger.LogInformation("LPR service connected to NETMAN");
                    await _lprService.LoginAsync(token);
                    _logger.LogInformation("LPR service logged in");
                    // The flag is set only after login succeeds, so a failed login leaves it
                    // false.
                    _isConnected = true;

                    // Only cancellation leaves this loop normally; any other receive failure goes
                    // to the outer catch.
                    while (!token.IsCancellationRequested)
                    {
                        try
                        {
                            await _lprService.ReceiveAsync(true, token);
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation requested
                        }
                    }
                }

                if (_isConnected)
                {
                    // CancellationToken.None lets logout and disconnect run even though the
                    // lifetime token is already cancelled at this point.
                    await _lprService.LogoutAsync(CancellationToken.None);
                    await _lprService.DisconnectAsync(CancellationToken.None);
                    _isConnected = false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "LPR CYLETOR connection error");
                // Only disconnect is tried after an error, and its own failure is ignored so the
                // retry loop keeps going. A connection whose login failed is closed as well.
                if (_isConnected || _lprService.IsConnected)
                {
                    try
                    {
                        await _lprService.DisconnectAsync(CancellationToken.None);
                    }
                    catch
                    {
                        // ignore
                    }
                    // The flag is cleared even when the disconnect failed, so Close will not
                    // attempt logout or disconnect again.
                    _isConnected = false;
                }
            }

            // This delay sits outside the try, so once the token is cancelled it throws and ends
            // the loop at once instead of waiting 20 seconds.
            await Task.Delay(20000, token);
        }
    }
}
