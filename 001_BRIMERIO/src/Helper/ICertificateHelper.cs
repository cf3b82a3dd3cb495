using System.Security.Cryptography.X509Certificates;
using BRIMERIO.Core.Enums;
using BRIMERIO.Model;

namespace BRIMERIO.Helper;

/// <summary>
/// Keeps the HTTPS certificate: the certificates of the platform's store, the selected one, the
/// WelteLin certificate from the certificate server, and the endpoint file that follows them.
/// </summary>
public interface ICertificateHelper
{
    CertificateStatus CertificateStatus { get; }
    X509Certificate2? SelectedCertificate { get; }
    string SelectedCertificateHostname { get; }
    IEnumerable<TextValue> Certificates { get; }

    bool IsCertInstalled();
    bool WelteLinCertRequiresUpdate();
    Task ConfigureEndpoints();
    Task<bool> UpdateWelteLinCertificate();
    Task InstallCert(X509Certificate2 certificate);
}
