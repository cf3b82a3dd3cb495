/*
 * Tests a certificate's issuer name for a fixed substring, matched ordinally and case-sensitively.
 */
using System.Security.Cryptography.X509Certificates;

namespace BRIMERIO.Extensions;

public static class CertificateExtension
{
    public static bool IsWelteLinCert(this X509Certificate2 cert)
    {
        return cert.Issuer.Contains("WelteLin");
    }
}
