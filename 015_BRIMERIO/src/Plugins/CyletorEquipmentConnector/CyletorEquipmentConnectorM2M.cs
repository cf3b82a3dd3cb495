using System.Security.Cryptography;
using System.Text;
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector;

public partial class CyletorEquipmentConnector
{
    private const int NetmanTimeoutMilliSeconds = 10_000;
    private readonly SemaphoreSlim _locationGate = new(1, 1);
    private readonly SemaphoreSlim _publicKeyGate = new(1, 1);
    private readonly SemaphoreSlim _inventoryGate = new(1, 1);

    /// <summary>
    /// The location and trigger record (JSON) NETMAN keeps for the location service.
    /// </summary>
    public async Task<ErrorOr<string>> GetNetmanLocationTriggerInfo()
    {
        var received = await QueryNetmanHeader(_locationService, _locationGate, "Location");
        if (received.IsError)
        {
            return received.Errors;
        }

        return received.Value.Text;
    }

    public async Task<ErrorOr<M2MPublicKeyModel>> GetM2MPublicKey()
    {
        var received = await QueryNetmanHeader(_publicKeyService, _publicKeyGate, "PublicKey");
        if (received.IsError)
        {
            return received.Errors;
        }

        return new M2MPublicKeyModel(received.Value.Time, received.Value.Text);
    }

    public async Task<ErrorOr<Success>> SendM2MAlreadyEncryptedData(string m2mId, string encryptedSessionKeyBase64, string encryptedDataBase64)
    {
        byte[] data;
        try
        {
            data = Convert.FromBase64String(encryptedDataBase64);
        }
        catch (FormatException)
        {
            return Error.Validation("M2M.Data", "The encrypted data is no Base64");
        }

        return await SendM2MData(m2mId, encryptedSessionKeyBase64, data);
    }

    /// <summary>
    /// Encrypts the JSON for NETMAN's M2M public key: a new AES-256 session key encrypts the UTF-8
    /// text (CBC, PKCS7, the 16-byte IV in front of the cipher text), the session key goes along
    /// RSA-encrypted with the public key (OAEP, SHA-256), Base64.
    /// </summary>
    public async Task<ErrorOr<Success>> ProcessM2MPlainTextData(string m2mId, string jsonData)
    {
        var publicKey = await GetM2MPublicKey();
        if (publicKey.IsError)
        {
            return publicKey.Errors;
        }

        string sessionKey;
        byte[] data;
        try
        {
            using var rsa = RSA.Create();
            rsa.ImportFromPem(publicKey.Value.PublicKeyPem);
            using var aes = Aes.Create();
            aes.KeySize = 256;
            aes.GenerateKey();
            aes.GenerateIV();
            data = [.. aes.IV, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(jsonData), aes.IV)];
            sessionKey = Convert.ToBase64String(rsa.Encrypt(aes.Key, RSAEncryptionPadding.OaepSHA256));
        }
        catch (Exception ex) when (ex is CryptographicException or ArgumentException)
        {
            _logger.LogError("M2M data for {m2mId} could not be encrypted: {error}", m2mId, ex.Message);
            return Error.Failure("M2M.Encrypt", "The M2M public key of NETMAN can't be used: " + ex.Message);
        }

        return await SendM2MData(m2mId, sessionKey, data);
    }

    private async Task<ErrorOr<Success>> SendM2MData(string m2mId, string encryptedSessionKey, byte[] data)
    {
        using var cts = new CancellationTokenSource(NetmanTimeoutMilliSeconds);
        var token = cts.Token;

        try
        {
            await _inventoryGate.WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            _logger.LogWarning("timeout while waiting for inventory service to become available");
            return Error.Failure("M2M.Busy", "M2M data timed out while waiting for a previous request");
        }

        try
        {
            if (!await _inventoryService.ConnectAsync(token))
            {
                _logger.LogError("inventory service could not connect to NETMAN on {NetmanAddress}", _inventoryService.Address);
                return Error.Failure("M2M.Connect", "Connection to NETMAN failed");
            }

            await _inventoryService.LoginAsync(token);
            var send = AwnFactory.CreateAwnSend(new AwnEncryptedMemory
            {
                MemoryData = new MemoryStream(data),
                EncryptedSessionKey = encryptedSessionKey
            });
            send.Reference.Id = AwnReferenceId.RefM2MData;
            send.Reference.M2mProductId = m2mId;
            send.Operation = AwnOperation.OprUpdate;
            await _inventoryService.SendAsync(send, token);
            _logger.LogDebug("M2M data for {m2mId} sent to NETMAN", m2mId);
            return Result.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "error while sending M2M data to NETMAN: {error}", ex.Message);
            return Error.Unexpected();
        }
        finally
        {
            try
            {
                if (_inventoryService.IsConnected)
                {
                    await _inventoryService.LogoutAsync(CancellationToken.None);
                    await _inventoryService.DisconnectAsync(CancellationToken.None);
                }
            }
            finally
            {
                _inventoryGate.Release();
            }
        }
    }

    /// <summary>
    /// Asks NETMAN for the service's RefHeaderN record and returns its time and text (IAwnData or
    /// IAwnMemory as UTF-8). Messages of other kinds that arrive first are passed over.
    /// </summary>
    private async Task<ErrorOr<(DateTime Time, string Text)>> QueryNetmanHeader(IAwnAsyncService service, SemaphoreSlim gate, string what)
    {
        using var cts = new CancellationTokenSource(NetmanTimeoutMilliSeconds);
        var token = cts.Token;

        try
        {
            await gate.WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            _logger.LogWarning("timeout while waiting for {what} service to become available", what);
            return Error.Failure($"{what}.Busy", $"{what} query timed out while waiting for a previous request");
        }

        try
        {
            if (!await service.ConnectAsync(token))
            {
                _logger.LogError("{what} service could not connect to NETMAN on {NetmanAddress}", what, service.Address);
                return Error.Failure($"{what}.Connect", "Connection to NETMAN failed");
            }

            await service.LoginAsync(token);
            await service.DoSimpleQueryAsync(AwnReferenceId.RefHeaderN, string.Empty, AwnDateTime.NotUsed, 0, token);
            IAwnSend? received;
            do
            {
                received = await service.ReceiveAsync(true, token);
            } while (received != null && received.Reference.Id != AwnReferenceId.RefHeaderN);

            if (received == null)
            {
                _logger.LogWarning("no answer received for {what} query", what);
                return Error.Failure($"{what}.NotReceived", $"No answer received from NETMAN for {what} query");
            }

            if (received.Operation != AwnOperation.OprUpdate && received.Operation != AwnOperation.OprEditEnd)
            {
                _logger.LogDebug("{what} query returned operation {operation}", what, received.Operation);
                return Error.NotFound($"{what}.Missing", $"NETMAN reported operation {received.Operation}, expected Update");
            }

            var text = received.Data switch
            {
                IAwnData awnData => awnData.Data,
                IAwnMemory memory => Encoding.UTF8.GetString(memory.MemoryData.ToArray()),
                _ => string.Empty
            };
            if (string.IsNullOrWhiteSpace(text))
            {
                _logger.LogWarning("{what} payload is empty", what);
                return Error.NotFound($"{what}.Empty", $"NETMAN returned an empty {what} payload");
            }

            return (received.Header.Time.Time, text);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "error while querying {what} from NETMAN: {error}", what, ex.Message);
            return Error.Unexpected();
        }
        finally
        {
            try
            {
                if (service.IsConnected)
                {
                    await service.LogoutAsync(CancellationToken.None);
                    await service.DisconnectAsync(CancellationToken.None);
                }
            }
            finally
            {
                gate.Release();
            }
        }
    }
}
