using System.IO.Compression;
using System.Runtime.Versioning;
using Bunit;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Components.Controls;
using BRIMERIO.Components.Pages;
using BRIMERIO.Platform.Linux;
using BRIMERIO.Resources;
using BRIMERIO.Tests.Repositories;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace BRIMERIO.Tests.Ui;

public sealed class LoginAndHelpTests : IDisposable
{
    // crypt("secret", "$6$brimerio$")
    private const string SecretHash = "$6$brimerio$135wa62WYReTIfsrceU2KWxhLjO/uQfvBUJNHBerg/El2xjG.wDCCJr1eGDlXT76Pjd6hbleCd9JbDI3iwfvQ1";
    private readonly string _dir = Directory.CreateTempSubdirectory("ui-").FullName;
    private readonly BunitContext _ui = UiContext.Create();
    private readonly DefaultHttpContext _http = new() { Response = { Body = new MemoryStream() } };

    public LoginAndHelpTests()
    {
        _http.RequestServices = _ui.Services;
    }

    public void Dispose()
    {
        _ui.Dispose();
        Directory.Delete(_dir, true);
    }

    [Theory]
    [InlineData("alice", "secret", null)]          // member of sudo
    [InlineData("alice", "wrong", "LoginFailed")]
    [InlineData("carol", "secret", "AdminRequired")]
    [UnsupportedOSPlatform("windows")] // the Linux platform reads passwd/group/shadow and calls libcrypt
    public async Task Login_SignsInOnlyAnAdminWithTheRightPassword(string user, string password, string? error)
    {
        File.WriteAllLines(Path.Combine(_dir, "passwd"), ["alice:x:1000:1000::/home/alice:/bin/bash", "carol:x:1002:1002::/home/carol:/bin/bash"]);
        File.WriteAllLines(Path.Combine(_dir, "group"), ["sudo:x:27:alice", "carol:x:1002:"]);
        File.WriteAllLines(Path.Combine(_dir, "shadow"), [$"alice:{SecretHash}:19000:0:99999:7:::", $"carol:{SecretHash}:19000:0:99999:7:::"]);
        _ui.Services.AddSingleton<ISystemPlatform>(new PlatformLinux(true, Path.Combine(_dir, "passwd"), Path.Combine(_dir, "group"), Path.Combine(_dir, "shadow")));
        _ui.Services.AddAuthentication("Cookies").AddCookie();
        var navigation = _ui.Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("/login?r=help");

        var login = _ui.Render<Login>(p => p.AddCascadingValue<HttpContext>(_http));
        login.Find("#name").Change(new ChangeEventArgs { Value = user });
        login.Find("#password").Change(new ChangeEventArgs { Value = password });
        await login.Find("form").SubmitAsync(EventArgs.Empty);

        if (error is null)
        {
            Assert.Contains(".AspNetCore.Cookies=", _http.Response.Headers.SetCookie.ToString());
            Assert.Equal("http://localhost/help", navigation.Uri);
        }
        else
        {
            Assert.Contains(CommonResources.ResourceManager.GetString(error), login.Markup);
            Assert.False(_http.Response.Headers.ContainsKey("Set-Cookie"));
        }
    }

    [Fact]
    public async Task SupportDownload_ZipsTheLogFiles_AndLeavesNoTemporaryZip()
    {
        var platform = new TestPlatform();
        await File.WriteAllTextAsync(Path.Combine(platform.LogDirectory, "brimerio.log"), "first");
        await File.WriteAllTextAsync(Path.Combine(platform.LogDirectory, "brimerio-1.log"), "second");
        _ui.Services.AddSingleton<ISystemPlatform>(platform);
        _ui.AddAuthorization().SetAuthorized("admin");
        var temp = Directory.CreateDirectory(Path.Combine(_dir, "tmp")).FullName;
        var tmpDir = Environment.GetEnvironmentVariable("TMPDIR");

        var support = _ui.Render<HelpSupportControl>(p => p.AddCascadingValue<HttpContext>(_http));
        Environment.SetEnvironmentVariable("TMPDIR", temp); // where the download makes its zip
        try
        {
            await support.Find("form").SubmitAsync(EventArgs.Empty);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TMPDIR", tmpDir);
        }

        Assert.Empty(Directory.GetFiles(temp));
        Assert.StartsWith("attachment; filename=brimerio-logs-", _http.Response.Headers.ContentDisposition.ToString());
        _http.Response.Body.Position = 0;
        using var zip = new ZipArchive(_http.Response.Body);
        Assert.Equal(["logs/brimerio-1.log", "logs/brimerio.log"], zip.Entries.Select(e => e.FullName).Order());
        using var reader = new StreamReader(zip.GetEntry("logs/brimerio.log")!.Open());
        Assert.Equal("first", await reader.ReadToEndAsync());
    }
}
