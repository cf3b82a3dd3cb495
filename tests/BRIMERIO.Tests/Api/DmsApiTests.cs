using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using BRIMERIO.Tests.Device;

namespace BRIMERIO.Tests.Api;

/// <summary>
/// dms/m2m (the NETMAN keys, and the M2M data an agent sends through equipment/m2m) and
/// dms/setpoints, against the program's NETMAN.
/// </summary>
[Collection("Api")]
public class DmsApiTests(ApiProgram program)
{
    private static StringContent Text(string text, string mediaType = "text/plain") => new(text, Encoding.UTF8, mediaType);

    /// <summary>The connector's scheme undone: RSA-OAEP-SHA256 session key, AES-CBC with the IV in front.</summary>
    private static string DecryptM2M(RSA rsa, string encryptedSessionKey, string data)
    {
        using var aes = Aes.Create();
        aes.Key = rsa.Decrypt(Convert.FromBase64String(encryptedSessionKey), RSAEncryptionPadding.OaepSHA256);
        var bytes = Convert.FromBase64String(data);
        return Encoding.UTF8.GetString(aes.DecryptCbc(bytes[16..], bytes[..16]));
    }

    [Fact]
    public async Task NetmanPrivateKey_IsMissing_ThenStoredOnce()
    {
        var client = program.Client;
        using var rsa = RSA.Create(2048);

        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("dms/m2m/keys/private")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsync("dms/m2m/keys/private", Text(""))).StatusCode);
        Assert.Equal(HttpStatusCode.Created, (await client.PutAsync("dms/m2m/keys/private", Text(rsa.ExportPkcs8PrivateKeyPem()))).StatusCode);

        var stored = DateTime.Parse(await client.GetStringAsync("dms/m2m/keys/private"));
        Assert.True(DateTime.Now - stored < TimeSpan.FromMinutes(1));
        Assert.Equal(HttpStatusCode.Conflict, (await client.PutAsync("dms/m2m/keys/private", Text(rsa.ExportPkcs8PrivateKeyPem()))).StatusCode);
    }

    /// <summary>
    /// The agent's inventory goes out encrypted for the public key set through the DMS API, wrapped
    /// as {"inventory": ...}; already encrypted data passes unchanged; the DMS lists both.
    /// </summary>
    [Fact]
    public async Task M2MData_FromTheAgent_IsEncryptedForThePublicKey_AndListedByTheDms()
    {
        var client = program.Client;
        using var rsa = RSA.Create(2048);
        var pem = rsa.ExportSubjectPublicKeyInfoPem();

        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsync("dms/m2m/keys/public", Text(" "))).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync("dms/m2m/keys/public", Text(pem))).StatusCode);
        Assert.Equal(pem, (string?)(await program.GetJsonAsync("dms/m2m/keys/public"))["publicKeyPem"]);
        Assert.Equal(pem, (string?)(await program.GetJsonAsync("equipment/m2m/keys/public"))["publicKeyPem"]);

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync("equipment/m2m/plaintext",
            Text("{\"id\":\"M2M01\",\"inventory\":{\"items\":[1,2]}}", "application/json"))).StatusCode);
        await DeviceHost.WaitUntil(() => client.GetAsync("dms/m2m/data/M2M01").Result.IsSuccessStatusCode);
        var plain = (await program.GetJsonAsync("dms/m2m/data/M2M01")).AsArray().Single()!;
        Assert.Equal("{\"inventory\":{\"items\":[1,2]}}",
            DecryptM2M(rsa, (string)plain["encryptedSessionKey"]!, (string)plain["data"]!));

        var encrypted = new { id = "M2M01", encryptedSessionKey = "a2V5", data = "ZGF0YQ==" };
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync("equipment/m2m/data", encrypted with { data = "" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsync("equipment/m2m/data", Text("[]", "application/json"))).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync("equipment/m2m/data", encrypted)).StatusCode);
        await DeviceHost.WaitUntil(() => program.GetJsonAsync("dms/m2m/data/M2M01").Result.AsArray().Count == 2);
        var latest = await program.GetJsonAsync("dms/m2m/data/M2M01/latest");
        Assert.Equal(("a2V5", "ZGF0YQ=="), ((string?)latest["encryptedSessionKey"], (string?)latest["data"]));
        Assert.Equal(2, (await program.GetJsonAsync("dms/m2m/data")).AsArray().Count(d => (string?)d!["id"] == "M2M01"));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("dms/m2m/data/M2M00")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("dms/m2m/data/M2M00/latest")).StatusCode);
    }

    [Fact]
    public async Task Setpoint_IsSavedReadListedAndDeleted_EmptyXmlRefused()
    {
        var client = program.Client;

        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsync("dms/setpoints/emission/vin/VIND1", Text("", "application/xml"))).StatusCode);
        Assert.Equal(HttpStatusCode.Created, (await client.PutAsync("dms/setpoints/emission/vin/VIND1", Text("<setpoint a=\"1\"/>", "application/xml"))).StatusCode);

        Assert.Equal("<setpoint a=\"1\"/>", (string?)(await program.GetJsonAsync("dms/setpoints/emission/vin/VIND1"))["xmlContent"]);
        Assert.Contains((await program.GetJsonAsync("dms/setpoints/emission/vin")).AsArray(), s => (string?)s!["vin"] == "VIND1");
        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync("dms/setpoints/emission/vin/VIND1")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("dms/setpoints/emission/vin/VIND1")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync("dms/setpoints/emission/vin/VIND1")).StatusCode);
    }
}
