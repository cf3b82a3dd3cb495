using System.Runtime.Versioning;
using System.Text.Json;
using BRIMERIO.Application.Interfaces.Platform;
using ErrorOr;

namespace BRIMERIO.Platform.Linux;

/// <summary>
/// Keeps passwords per url and user in a JSON file readable by the service's user only.
/// </summary>
[UnsupportedOSPlatform("windows")]
public class FileCredentialManager : ICredentialManager
{
  private readonly string _file;
  private readonly object _lock = new();

  public FileCredentialManager(string file)
  {
    _file = file;
  }

  public ErrorOr<string> GetCredential(string url, string user)
  {
    lock (_lock)
    {
      return Read().TryGetValue(Key(url, user), out var password)
        ? password
        : Error.NotFound(description: $"No credential for {user} at {url}");
    }
  }

  public ErrorOr<Success> SetCredential(string url, string user, string password)
  {
    lock (_lock)
    {
      try
      {
        var credentials = Read();
        credentials[Key(url, user)] = password;
        using (var stream = new FileStream(_file, new FileStreamOptions { Mode = FileMode.Create, Access = FileAccess.Write, UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite }))
        {
          JsonSerializer.Serialize(stream, credentials);
        }

        return Result.Success;
      }
      catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
      {
        return Error.Failure(description: ex.Message);
      }
    }
  }

  private static string Key(string url, string user) => $"{user}@{url}";

  private Dictionary<string, string> Read() => File.Exists(_file)
    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_file)) ?? []
    : [];
}
