using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using BRIMERIO.Application.Interfaces.Platform;
using ErrorOr;

namespace BRIMERIO.Platform.Windows;

/// <summary>
/// Generic credentials in the Windows Credential Manager, one per url and user
/// (target "BRIMERIO:user@url").
/// </summary>
[SupportedOSPlatform("windows")]
public class WindowsCredentialManager : ICredentialManager
{
    private const int CredTypeGeneric = 1;
    private const int CredPersistLocalMachine = 2;

    public ErrorOr<string> GetCredential(string url, string user)
    {
        if (!CredRead(Target(url, user), CredTypeGeneric, 0, out var credentialPtr))
        {
            return Error.NotFound(description: $"No credential for {user} at {url}");
        }

        try
        {
            var credential = Marshal.PtrToStructure<Credential>(credentialPtr);
            return Marshal.PtrToStringUni(credential.CredentialBlob, credential.CredentialBlobSize / 2);
        }
        finally
        {
            CredFree(credentialPtr);
        }
    }

    public ErrorOr<Success> SetCredential(string url, string user, string password)
    {
        var blob = Encoding.Unicode.GetBytes(password);
        var blobPtr = Marshal.AllocHGlobal(blob.Length);
        try
        {
            Marshal.Copy(blob, 0, blobPtr, blob.Length);
            var credential = new Credential
            {
                Type = CredTypeGeneric,
                TargetName = Target(url, user),
                UserName = user,
                CredentialBlob = blobPtr,
                CredentialBlobSize = blob.Length,
                Persist = CredPersistLocalMachine
            };
            return CredWrite(ref credential, 0)
                ? Result.Success
                : Error.Failure(description: $"CredWrite failed with {Marshal.GetLastWin32Error()}");
        }
        finally
        {
            Marshal.FreeHGlobal(blobPtr);
        }
    }

    private static string Target(string url, string user) => $"BRIMERIO:{user}@{url}";

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct Credential
    {
        public int Flags;
        public int Type;
        public string TargetName;
        public string Comment;
        public long LastWritten;
        public int CredentialBlobSize;
        public nint CredentialBlob;
        public int Persist;
        public int AttributeCount;
        public nint Attributes;
        public string TargetAlias;
        public string UserName;
    }

    [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool CredRead(string target, int type, int flags, out nint credential);

    [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool CredWrite(ref Credential credential, int flags);

    [DllImport("advapi32.dll")]
    private static extern void CredFree(nint buffer);
}
