using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using BRIMERIO.Application.PluginInterfaces.License;
using BRIMERIO.Plugins.Authentication;
using BRIMERIO.Plugins.Authentication.Token;
using BRIMERIO.PublicModels.Request;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace BRIMERIO.Tests.Authentication;

[ApiController]
[Route("test/secured")]
public class SecuredTestController : ControllerBase
{
    [BrimerioAuthorize]
    [HttpGet]
    public IActionResult Get() => Ok(User.Identity!.Name);
}

/// <summary>
/// A host wired as Program.cs wires the token gate: AppSettings bound from configuration,
/// JwtMiddleware before cookie authentication, a [BrimerioAuthorize] controller action.
/// </summary>
public class TokenAuthenticationTests : IAsyncLifetime
{
    private const string Secret = "brimerio-test-signing-key-0123456789abcdef";
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Configuration["AppSettings:Secret"] = Secret;
        builder.Services.Configure<AppSettings>(builder.Configuration.GetSection("AppSettings"));
        builder.Services.AddControllers().AddApplicationPart(typeof(SecuredTestController).Assembly);
        builder.Services.AddAuthentication(o => o.DefaultScheme = "Cookies").AddCookie();
        builder.Services.AddAuthorization();
        builder.Services.AddAuthenticationServices();
        _app = builder.Build();
        _app.UseRouting();
        _app.UseMiddleware<JwtMiddleware>();
        _app.UseAuthentication();
        _app.UseAuthorization();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    internal static string Token(string key, DateTime expires) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
        claims: [new("unique_name", "service1")], notBefore: expires.AddHours(-2), expires: expires,
        signingCredentials: new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256)));

    private Task<HttpResponseMessage> GetAsync(string? token)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "/test/secured");
        if (token != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("bearer", token);
        }

        return _client.SendAsync(request);
    }

    [Fact]
    public async Task NoToken_Gets401WithMessage()
    {
        var response = await GetAsync(null);

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        Assert.Contains("\"message\"", await response.Content.ReadAsStringAsync());
    }

    [Theory]
    [InlineData("another-key-that-is-long-enough-0123456789", 1)] // wrong signature
    [InlineData(Secret, -1)]                                       // expired
    public async Task BadOrExpiredToken_Gets401(string key, int expiresInHours) =>
        Assert.Equal(HttpStatusCode.Unauthorized, (await GetAsync(Token(key, DateTime.UtcNow.AddHours(expiresInHours)))).StatusCode);

    [Fact]
    public async Task TokenSignedWithConfiguredKey_PassesWithItsUser()
    {
        var response = await GetAsync(Token(Secret, DateTime.UtcNow.AddHours(1)));

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("service1", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public void LicenseService_RefusesEveryLicence()
    {
        var license = _app.Services.GetRequiredService<ILicenseService>();
        var type = "dms";

        Assert.Null(license.Authenticate(new LprCameraLoginRequest { CameraId = "cam1", ServiceId = "S0001", Location = "L" }));
        Assert.Null(license.IsValidUntil(ref type, "ld", "name", true, false, false));
    }
}
