using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Extensions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BRIMERIO.Tests.Api;

/// <summary>
/// equipment/m2m/location, equipment/result (+ unassigned, found again through history/results),
/// equipment/setpoints, against the program's NETMAN.
/// </summary>
[Collection("Api")]
public class EquipmentApiTests(ApiProgram program)
{
    /// <summary>The record is what NETMAN keeps for the location service's identity (RefHeaderN).</summary>
    [Fact]
    public async Task Location_IsTheNetmanRecordOfTheLocationService()
    {
        Assert.Equal(HttpStatusCode.NotFound, (await program.Client.GetAsync("equipment/m2m/location")).StatusCode);

        var settings = program.Services.GetRequiredService<IConfiguration>().GetSection("Netman:EquipmentNetmanLocation");
        var location = await program.LoginAsync(settings["DId"]!, settings["DLoc"]!);
        var record = AwnFactory.CreateAwnSend(AwnFactory.CreateAwnMemory(new MemoryStream(Encoding.UTF8.GetBytes(
            "{\"location\":{\"city\":\"Bonn\",\"countryCode\":\"DE\"},\"triggers\":[{\"name\":\"daily\",\"cycles\":1,\"period\":86400}]}"))));
        record.Reference.Id = AwnReferenceId.RefHeaderN;
        record.Operation = AwnOperation.OprInsert;
        await location.SendAsync(record, CancellationToken.None);
        await location.DisconnectAsync();

        var response = await program.GetJsonAsync("equipment/m2m/location");
        Assert.Equal(("Bonn", "daily", 86400L), ((string?)response["location"]!["city"], (string?)response["triggers"]![0]!["name"],
            (long)response["triggers"]![0]!["period"]!));
    }

    [Theory]
    [InlineData("application/xml", 64, HttpStatusCode.OK)]
    [InlineData("application/pdf", 64, HttpStatusCode.OK)]
    [InlineData("application/xml; charset=utf-8", 64, HttpStatusCode.BadRequest)] // only the bare type is read
    [InlineData("text/plain", 64, HttpStatusCode.UnsupportedMediaType)]
    [InlineData("application/pdf", 1048577, HttpStatusCode.UnprocessableEntity)]  // over 1 MB
    public async Task ResultUpload_StoresXmlOrPdf_UnderItsResultId(string contentType, int size, HttpStatusCode expected)
    {
        using var response = await UploadAsync(contentType, size);

        Assert.Equal(expected, response.StatusCode);
        if (expected == HttpStatusCode.OK)
        {
            var resultId = await ResultIdAsync(response);
            var file = Path.Combine(program.Services.GetRequiredService<ISystemPlatform>().ResultsDirectoryEquipment,
                resultId + (contentType.EndsWith("pdf") ? ".pdf" : ".xml"));
            Assert.Equal(size, new FileInfo(file).Length);
        }
    }

    [Fact]
    public async Task UnassignedResult_SentForAnUpload_IsFoundByTheHistory()
    {
        using var upload = await UploadAsync("application/xml", 64);
        var resultId = await ResultIdAsync(upload);
        var request = new { resultId, taskId = "AWNTXEM071", licensePlate = "P-8", vin = "VIN8", kbaNumber = "KBA8", briefResult = "OK" };

        Assert.Equal(HttpStatusCode.NotFound, (await program.Client.PostAsJsonAsync("equipment/result/unassigned", request with { resultId = "0123" })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await program.Client.PostAsJsonAsync("equipment/result/unassigned", request)).StatusCode);

        var byPlate = (await program.GetJsonAsync("history/results/registration/P-8?age=1")).AsArray().Single()!;
        Assert.Equal(("AWNTXEM071", "OK"), ((string?)byPlate["taskId"], (string?)byPlate["briefResult"]));
        Assert.Single((await program.GetJsonAsync("history/results/vin/VIN8?id=AWNTXEM071")).AsArray());
        var all = (await program.GetJsonAsync("history/results?id=AWNTXEM071&age=120")).AsArray().Single()!;
        Assert.Equal(("P-8", "KBA8"), ((string?)all["licensePlate"], (string?)all["kbaNumber"]));
    }

    /// <summary>A body that reads as no request is refused as not valid, as a request with a field missing is.</summary>
    [Theory]
    [InlineData("{\"resultId\":\"0123\"}")]
    [InlineData("{\"resultId\":123,\"taskId\":\"AWNTXEM071\"}")]
    public async Task UnassignedResult_NotValid_IsUnprocessable(string body)
    {
        using var response = await program.Client.PostAsync("equipment/result/unassigned", new StringContent(body, Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.UnprocessableEntity, response.StatusCode);
    }

    /// <summary>The 422 answer names each key with an error; a value bound but not validated has none.</summary>
    [Fact]
    public void ValidationAnswer_NamesOnlyTheKeysWithAnError()
    {
        var modelState = new ModelStateDictionary();
        modelState.SetModelValue("resultId", "0123", "0123");
        modelState.AddModelError("taskId", "The TaskId field is required.");

        Assert.Equal(new Dictionary<string, string> { ["taskId"] = "The TaskId field is required." }, modelState.ToDict());
    }

    [Theory]
    [InlineData("history/results?id=AWNTXEM071&age=0")]
    [InlineData("history/results/registration/P-8?age=121")]
    [InlineData("history/results/vin/VIN8?age=0")]
    public async Task History_AgeOutside1To120Months_IsRefused(string url) =>
        Assert.Equal(HttpStatusCode.BadRequest, (await program.Client.GetAsync(url)).StatusCode);

    [Fact]
    public async Task Setpoint_SavedThroughTheDms_IsReadAndKeptByTheEquipment()
    {
        var client = program.Client;
        Assert.Equal(HttpStatusCode.Created, (await client.PutAsync("dms/setpoints/emission/vin/VINE1",
            new StringContent("<setpoint e=\"1\"/>", Encoding.UTF8, "application/xml"))).StatusCode);

        Assert.Equal("<setpoint e=\"1\"/>", (string?)(await program.GetJsonAsync("equipment/setpoints/emission/vin/VINE1"))["xmlContent"]);
        Assert.Contains((await program.GetJsonAsync("equipment/setpoints/emission/vin")).AsArray(), s => (string?)s!["vin"] == "VINE1");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("equipment/setpoints/emission/vin/VINE0")).StatusCode);
    }

    private Task<HttpResponseMessage> UploadAsync(string contentType, int size)
    {
        var content = new ByteArrayContent(new byte[size]);
        content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
        return program.Client.PostAsync("equipment/result", content);
    }

    private static async Task<string> ResultIdAsync(HttpResponseMessage upload) =>
        (string)JsonNode.Parse(await upload.Content.ReadAsStringAsync())!["resultId"]!;
}
