namespace BRIMERIO.Core.Enums;

/// <summary>
/// Where the TLS certificate in use came from, or why fetching one failed.
/// </summary>
public enum CertificateStatus
{
    Empty,
    AutoCert,
    OtherCert,
    CanNotAccessCertServer,
    CanNotDownloadCertificate,
    CertDidNotInstall
}
