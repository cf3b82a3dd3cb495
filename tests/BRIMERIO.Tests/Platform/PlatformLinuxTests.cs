using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Platform.Linux;
using System.Runtime.Versioning;
using Xunit;

namespace BRIMERIO.Tests.Platform;

[UnsupportedOSPlatform("windows")] // reads passwd/group/shadow and calls libcrypt
public class PlatformLinuxTests : IDisposable
{
    private const string SecretHash = "$6$brimerio$135wa62WYReTIfsrceU2KWxhLjO/uQfvBUJNHBerg/El2xjG.wDCCJr1eGDlXT76Pjd6hbleCd9JbDI3iwfvQ1";
    private readonly string _dir = Directory.CreateTempSubdirectory("platauth-").FullName;
    private readonly PlatformLinux _platform;

    public PlatformLinuxTests()
    {
        // "+" lines (NIS) carry no numeric ids and must be skipped, not break the parsing.
        File.WriteAllLines(Path.Combine(_dir, "passwd"), [
            "root:x:0:0:root:/root:/bin/bash", "+::::::", "alice:x:1000:1000:Alice,,,:/home/alice:/bin/bash",
            "bob:x:1001:27::/home/bob:/bin/bash", "carol:x:1002:1002::/home/carol:/bin/bash"]);
        File.WriteAllLines(Path.Combine(_dir, "group"), ["root:x:0:", "sudo:x:27:alice", "+:::", "carol:x:1002:"]);
        File.WriteAllLines(Path.Combine(_dir, "shadow"), [$"alice:{SecretHash}:19000:0:99999:7:::", $"bob:!{SecretHash}:19000:0:99999:7:::"]);
        _platform = new PlatformLinux(true, Path.Combine(_dir, "passwd"), Path.Combine(_dir, "group"), Path.Combine(_dir, "shadow"));
    }

    public void Dispose() => Directory.Delete(_dir, true);

    [Theory]
    [InlineData("root", true)]   // uid 0
    [InlineData("alice", true)]  // listed member of sudo
    [InlineData("bob", true)]    // sudo is his primary group
    [InlineData("carol", false)]
    [InlineData("nobody", false)]
    public void IsAdminUser_ChecksAdminGroupsFromPasswdAndGroup(string user, bool admin) =>
        Assert.Equal(admin, _platform.IsAdminUser(user, 0));

    [Theory]
    [InlineData("alice", "secret", LoginResult.Success)]
    [InlineData("alice", "wrong", LoginResult.Failed)]
    [InlineData("bob", "secret", LoginResult.Failed)]   // locked account
    [InlineData("carol", "secret", LoginResult.Failed)] // no shadow entry
    public async Task AuthenticateUser_ChecksPasswordAgainstShadowHash(string user, string password, LoginResult expected) =>
        Assert.Equal(expected, await _platform.AuthenticateUserAsync(user, password, string.Empty, out _));

    [Fact]
    public void CredentialManager_KeepsPasswordPerUrlAndUser()
    {
        var manager = new FileCredentialManager(Path.Combine(_dir, "credentials"));
        Assert.False(manager.SetCredential("http://localhost:5000", "u", "pw").IsError);

        Assert.Equal("pw", manager.GetCredential("http://localhost:5000", "u").Value);
        Assert.True(manager.GetCredential("http://localhost:5000", "other").IsError);
    }
}
