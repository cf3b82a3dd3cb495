/*
 * Reads and writes the NETMAN private and public keys over two services that are opened only for
 * the length of one call. Each public method waits on a static gate for its key type, then
 * connects, logs in, sends and/or queries, and reads one answer. Finally it logs out, disconnects
 * and releases the gate, all under one ten-second token. The private-key methods judge only by the
 * operation of the answer. The public-key methods return the PEM text through
 * HandlePublicKeyReceive, and after sending they check the readback with ValidateKey, which
 * compares the bodies between the PEM markers.
 */
using AxoNet.AwnCore;
using AxoNet.AwnCore.Exceptions;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Core.Domain;
using System.Text;

namespace BRIMERIO.Plugins.EvbeRio;

public partial class EvbeRio
{
    /// <summary>
    /// Static, so only one private-key exchange runs at a time across all instances in the process.
    /// The public key has its own gate and can run in parallel.
    /// </summary>
    private static readonly SemaphoreSlim PrivateKeyGate = new(1, 1);
    private static readonly SemaphoreSlim PublicKeyGate = new(1, 1);
    /// <summary>
    /// One budget for the whole call: the same token bounds the gate wait, connect, login, query
    /// and receive. A call that waited 8 seconds for the gate has 2 seconds left for NETMAN.
    /// </summary>
    private const int PrivateKeyTimeoutMilliSeconds = 10_000;
    private const string PemBeginMarker = "-----BEGIN PUBLIC KEY-----";
    private const string PemEndMarker = "-----END PUBLIC KEY-----";
    private const int PublicKeyTimeoutMilliSeconds = 10_000;
    /// <summary>
    /// Returns a model with the answer's header time when NETMAN answers the query with an update
    /// or edit-end operation. Any other operation is reported as NotFound, and a null answer as a
    /// Failure.
    /// </summary>
    public async Task<ErrorOr<M2MPrivateKeyModel>> HasNetmanPrivateKey()
    {
        using var cts = new CancellationTokenSource(PrivateKeyTimeoutMilliSeconds);
        var token = cts.Token;

        try
        {
            // Awaited before the try block because its finally releases the gate. A timed-out wait
            // therefore returns without releasing a gate it never took.
            await PrivateKeyGate.WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            _logger.LogWarning("timeout while waiting for private key service to become available");
            return Error.Failure("PrivateKey.Busy", "Private key query timed out while waiting for a previous request");
        }

        try
        {
            if (!await _privateKeyService.ConnectAsync(token))
            {
                _logger.LogError("private key service could not connect to NETMAN on {NetmanAddress}", _privateKeyService.Address);
                return Error.Failure("PrivateKey.Connect", "Connection to NETMAN failed");
            }

            await _privateKeyService.LoginAsync(token);
            _logger.LogDebug("logged in to private key service");

            await _privateKeyService.DoSimpleQueryAsync(AwnReferenceId.RefHeaderN, string.Empty,
                AwnDateTime.NotUsed, 0, token);

            _logger.LogDebug("query sent to private key service");
            var received = await _privateKeyService.ReceiveAsync(true, token);
            if (received == null)
            {
                _logger.LogWarning("no answer received for private key query");
                return Error.Failure("PrivateKey.NotReceived", "No answer received from NETMAN for private key query");
            }

            _logger.LogDebug("private key query returned operation {operation}", received.Operation);
            if (received.Operation != AwnOperation.OprUpdate && received.Operation != AwnOperation.OprEditEnd)
            {
                _logger.LogDebug("private key query returned operation {operation}", received.Operation);
                return Error.NotFound("PrivateKey.Missing",
                    $"NETMAN reported operation {received.Operation}, expected Update");
            }

            // The header time value is converted to DateTime by an explicit cast, and true marks
            // the key as present.
            return new M2MPrivateKeyModel((DateTime)received.Header?.Time!, true);
        }
        catch (Exception ex)
        {
            // Any exception ends as Error.Unexpected, including the token timing out during
            // connect, login or receive.
            _logger.LogError(ex, "error while retrieving private key from NETMAN: {error}", ex.Message);
            return Error.Unexpected();
        }
        finally
        {
            // The nested finally releases the gate even if logout or disconnect throws. Without
            // it, every later private-key call would wait out its ten seconds and fail as busy.
            try
            {
                if (_privateKeyService.IsConnected)
                {
                    await _privateKeyService.LogoutAsync(CancellationToken.None);
                    await _privateKeyService.DisconnectAsync(CancellationToken.None);
                    _logger.LogDebug("logged out and disconnected from private key service");
                }
            }
            finally
            {
                PrivateKeyGate.Release();
            }
        }
    }

    /// <summary>
    /// Inserts the key as UTF-8 bytes with the insert operation, then queries it back. An update or
    /// edit-end answer counts as confirmation; the key text itself is not compared.
    /// </summary>
    public async Task<ErrorOr<Created>> SendNetmanPrivateKey(string privateKey)
    {
        using var cts = new CancellationTokenSource(PrivateKeyTimeoutMilliSeconds);
        var token = cts.Token;

        try
        {
            await PrivateKeyGate.WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            _logger.LogWarning("timeout while waiting for private key service to become available");
            return Error.Failure("PrivateKey.Busy", "Private key query timed out while waiting for a previous request");
        }

        try
        {
            if (!await _privateKeyService.ConnectAsync(token))
            {
                _logger.LogError("private key service could not connect to NETMAN on {NetmanAddress}", _privateKeyService.Address);
                return Error.Failure("PrivateKey.Connect", "Connection to NETMAN failed");
            }

            await _privateKeyService.LoginAsync(token);
            _logger.LogDebug("logged in to private key service");

            var send = AwnFactory.CreateAwnSend();
            send.Reference.Id = AwnReferenceId.RefHeaderN;
            send.Operation = AwnOperation.OprInsert;
            var privateKeyData = Encoding.UTF8.GetBytes(privateKey);
            // await using disposes the stream when the method ends, after SendAsync has completed.
            await using var ms = new MemoryStream(privateKeyData);
            send.Data = AwnFactory.CreateAwnMemory(ms);

            await _privateKeyService.SendAsync(send, token);
            _logger.LogDebug("Private key sent to NETMAN");

            await _privateKeyService.DoSimpleQueryAsync(AwnReferenceId.RefHeaderN, string.Empty,
                AwnDateTime.NotUsed, 0, token);

            _logger.LogDebug("query sent to private key service");
            var received = await _privateKeyService.ReceiveAsync(true, token);

            if (received == null)
            {
                _logger.LogWarning("no answer received after sending private key");
                return Error.Failure("PrivateKey.NotReceived", "No answer received from NETMAN after sending private key");
            }
            if (received.Operation != AwnOperation.OprUpdate && received.Operation != AwnOperation.OprEditEnd)
            {
                _logger.LogError("private key insert was not confirmed, operation {operation}", received.Operation);
                return Error.NotFound("PrivateKey.NotCreated",
                    $"NETMAN reported operation {received.Operation}, expected Update");
            }

            return Result.Created;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "error while sending private key to NETMAN: {error}", ex.Message);
            return Error.Unexpected();
        }
        finally
        {
            try
            {
                if (_privateKeyService.IsConnected)
                {
                    await _privateKeyService.LogoutAsync(CancellationToken.None);
                    await _privateKeyService.DisconnectAsync(CancellationToken.None);
                    _logger.LogDebug("logged out and disconnected from private key service");
                }
            }
            finally
            {
                PrivateKeyGate.Release();
            }
        }
    }

    /// <summary>
    /// Uses the same checks in HandlePublicKeyReceive as SendM2MPublicKey, so a wrong operation, a
    /// blank payload or an unexpected payload type each become their own error.
    /// </summary>
    public async Task<ErrorOr<M2MPublicKeyModel>> GetM2MPublicKey()
    {
        using var cts = new CancellationTokenSource(PublicKeyTimeoutMilliSeconds);
        var token = cts.Token;

        try
        {
            await PublicKeyGate.WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            _logger.LogWarning("timeout while waiting for public key service to become available");
            return Error.Failure("PublicKey.Busy", "Public key query timed out while waiting for a previous request");
        }

        try
        {
            if (!await _publicKeyService.ConnectAsync(token))
            {
                _logger.LogError("public key service could not connect to NETMAN on {NetmanAddress}", _publicKeyService.Address);
                return Error.Failure("PublicKey.Connect", "Connection to NETMAN failed");
            }

            await _publicKeyService.LoginAsync(token);
            _logger.LogDebug("logged in to public key service");

            await _publicKeyService.DoSimpleQueryAsync(AwnReferenceId.RefHeaderN, string.Empty,
                AwnDateTime.NotUsed, 0, token);

            _logger.LogDebug("query sent to public key service");
            var received = await _publicKeyService.ReceiveAsync(true, token);
            if (received == null)
            {
                _logger.LogWarning("no answer received for public key query");
                return Error.Failure("PublicKey.NotReceived", "No answer received from NETMAN for public key query");
            }

            _logger.LogDebug("public key query returned operation {operation}", received.Operation);
            return HandlePublicKeyReceive(received);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "error while retrieving public key from NETMAN: {error}", ex);
            return Error.Unexpected();
        }
        finally
        {
            try
            {
                if (_publicKeyService.IsConnected)
                {
                    await _publicKeyService.LogoutAsync(CancellationToken.None);
                    await _publicKeyService.DisconnectAsync(CancellationToken.None);
                    _logger.LogDebug("logged out and disconnected from public key service");
                }
            }
            finally
            {
                PublicKeyGate.Release();
            }
        }
    }

    /// <summary>
    /// Sends the key with the update operation and reads it back. Unless the PEM bodies match, it
    /// fails with PublicKey.Mismatch; an error from the readback is returned as its first error.
    /// </summary>
    public async Task<ErrorOr<Success>> SendM2MPublicKey(string securePublicKey)
    {
        using var cts = new CancellationTokenSource(PublicKeyTimeoutMilliSeconds);
        var token = cts.Token;

        try
        {
            await PublicKeyGate.WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            _logger.LogWarning("timeout while waiting for public key service to become available");
            return Error.Failure("PublicKey.Busy", "Public key query timed out while waiting for a previous request");
        }

        try
        {
            if (!await _publicKeyService.ConnectAsync(token))
            {
                _logger.LogError("public key service could not connect to NETMAN on {NetmanAddress}", _publicKeyService.Address);
                return Error.Failure("PublicKey.Connect", "Connection to NETMAN failed");
            }

            await _publicKeyService.LoginAsync(token);
            _logger.LogDebug("logged in to public key service");

            var send = PrepareAwnSend(securePublicKey);
            await _publicKeyService.SendAsync(send, token);
            _logger.LogDebug("Public key sent to NETMAN");

            await _publicKeyService.DoSimpleQueryAsync(AwnReferenceId.RefHeaderN, string.Empty,
                AwnDateTime.NotUsed, 0, token);

            var received = await _publicKeyService.ReceiveAsync(true, token);
            if (received == null)
            {
                _logger.LogWarning("no answer received after sending public key");
                return Error.Failure("PublicKey.NotReceived", "No answer received from NETMAN after sending public key");
            }

            var handled = HandlePublicKeyReceive(received);
            if (handled.IsError)
            {
                return handled.FirstError;
            }
            if (!ValidateKey(securePublicKey, handled.Value.PublicKeyPem))
            {
                _logger.LogError("public key readback does not match the sent key");
                return Error.Failure("PublicKey.Mismatch", "Public key stored on NETMAN does not match the sent key");
            }

            return Result.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "error while sending public key to NETMAN: {error}", ex);
            return Error.Unexpected();
        }
        finally
        {
            try
            {
                if (_publicKeyService.IsConnected)
                {
                    await _publicKeyService.LogoutAsync(CancellationToken.None);
                    await _publicKeyService.DisconnectAsync(CancellationToken.None);
                    _logger.LogDebug("logged out and disconnected from public key service");
                }
            }
            finally
            {
                PublicKeyGate.Release();
            }
        }
    }
    /// <summary>
    /// Returns the text between the BEGIN and END PUBLIC KEY markers, with line endings unified to
    /// "\n" and outer whitespace trimmed. A null or empty input, or one missing either marker,
    /// gives "". For example "-----BEGIN PUBLIC KEY-----\r\nAB\r\nCD\r\n-----END PUBLIC KEY-----"
    /// gives "AB\nCD".
    /// </summary>
    private static string ExtractPemBody(string secureKey)
    {
        if (string.IsNullOrEmpty(secureKey))
            return string.Empty;

        int beginIndex = secureKey.IndexOf(PemBeginMarker, StringComparison.Ordinal);
        if (beginIndex < 0)
            return string.Empty;

        beginIndex += PemBeginMarker.Length;
        // The end marker is searched only after the begin marker, so an END placed before BEGIN
        // does not count.
        int endIndex = secureKey.IndexOf(PemEndMarker, beginIndex, StringComparison.Ordinal);
        if (endIndex < 0)
            return string.Empty;

        string body = secureKey.Substring(beginIndex, endIndex - beginIndex);

        // normalize line endings and trim
        return body.Replace("\r\n", "\n").Replace("\r", "\n").Trim();
    }
    /// <summary>
    /// Accepts only update or edit-end answers. The payload is taken as text from IAwnData or
    /// decoded as UTF-8 from IAwnMemory, and a blank result is reported as NotFound.
    /// </summary>
    private ErrorOr<M2MPublicKeyModel> HandlePublicKeyReceive(IAwnSend received)
    {
        if (received.Operation != AwnOperation.OprUpdate && received.Operation != AwnOperation.OprEditEnd)
        {
            _logger.LogDebug("public key query returned operation {operation}", received.Operation);
            return Error.NotFound("PublicKey.Missing",
                $"NETMAN reported operation {received.Operation}, expected Update");
        }

        string keyPem;
        // Cases are tried in order, so a payload implementing both interfaces is read as IAwnData.
        switch (received.Data)
        {
            case IAwnData awnData:
                keyPem = awnData.Data;
                break;
            case IAwnMemory memory:
                keyPem = Encoding.UTF8.GetString(memory.MemoryData.ToArray());
                break;
            default:
                _logger.LogError("public key payload is not IAwnData or IAwnMemory but {DataType}", received.Data.GetType().Name);
                return Error.Failure("PublicKey.UnexpectedDataType",
                    "NETMAN returned a public key payload of unexpected type");
        }

        if (string.IsNullOrWhiteSpace(keyPem))
        {
            _logger.LogWarning("public key payload is empty");
            return Error.NotFound("PublicKey.Empty", "NETMAN returned an empty public key payload");
        }

        return new M2MPublicKeyModel((DateTime)received.Header?.Time!, keyPem);
    }
    /// <summary>
    /// Builds the update message that carries the key as UTF-8 bytes in an AWN memory object.
    /// </summary>
    private IAwnSend PrepareAwnSend(string securePublicKey)
    {
        var sendObject = AwnFactory.CreateAwnSend();
        sendObject.Reference.Id = AwnReferenceId.RefHeaderN;
        sendObject.Operation = AwnOperation.OprUpdate;
        using var ms = new MemoryStream(Encoding.UTF8.GetBytes(securePublicKey));
        sendObject.Data = AwnFactory.CreateAwnMemory(ms);
        return sendObject;
    }
    /// <summary>
    /// True only when the sent key has a non-empty PEM body that is ordinally equal to the body
    /// read back. Different line endings do not matter, because ExtractPemBody unifies them. A sent
    /// key without markers always fails, even if NETMAN returns the same text.
    /// </summary>
    private bool ValidateKey(string securePublicKey, string? receivedKey)
    {
        var sentKeyBody = ExtractPemBody(securePublicKey);
        var receivedKeyBody = ExtractPemBody(receivedKey);

        var sentDuringInsertWasEmpty = sentKeyBody.Length == 0;
        var mismatch = sentDuringInsertWasEmpty || !string.Equals(sentKeyBody, receivedKeyBody, StringComparison.Ordinal);

        return !mismatch;
    }
}
