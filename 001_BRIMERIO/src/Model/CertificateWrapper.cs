/*
 * Turns an X.509 certificate into display strings: subject and issuer simple names, with the
 * expiry date appended to the issuer, plus the thumbprint; ToString joins them with a localized
 * issuer label.
 */
using BRIMERIO.Resources;
using System.Security.Cryptography.X509Certificates;

namespace BRIMERIO.Model;

public class CertificateWrapper
{
    public CertificateWrapper(X509Certificate2 certificate)
    {
        SubjectName = certificate.GetNameInfo(X509NameType.SimpleName, forIssuer: false);
        // Issuer text becomes the issuer simple name followed by NotAfter in brackets, formatted
        // with the current culture's short date pattern.
        IssuerName = certificate.GetNameInfo(X509NameType.SimpleName, forIssuer: true) + " [" + certificate.NotAfter.ToShortDateString() + "]";
        Thumbprint = certificate.Thumbprint;
    }

    /// <summary>
    /// Text-only entry: the issuer is kept verbatim with no date, and Thumbprint is empty.
    /// </summary>
    public CertificateWrapper(string subject, string issuer)
    {
        SubjectName = subject;
        IssuerName = issuer;
        Thumbprint = string.Empty;
    }

    public string IssuerName { get; }
    public string SubjectName { get; }
    public string Thumbprint { get; }

    public override string ToString() => $"{SubjectName}, {CommonResources.Issuer} {IssuerName}";
}
