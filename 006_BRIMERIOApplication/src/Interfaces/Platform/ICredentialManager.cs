/*
 * Stores and looks up a credential string by URL and user, and reports failures through ErrorOr.
 */
using ErrorOr;

namespace BRIMERIO.Application.Interfaces.Platform;

public interface ICredentialManager
{
    ErrorOr<string> GetCredential(string url, string user);
    ErrorOr<Success> SetCredential(string url, string user, string password);
}
