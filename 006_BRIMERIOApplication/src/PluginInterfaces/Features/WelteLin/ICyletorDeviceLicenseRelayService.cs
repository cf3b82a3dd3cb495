/*
 * Relays a license for one manufacturer and reports the outcome as an ErrorOr result.
 */
using ErrorOr;

namespace BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

public interface ICyletorDeviceLicenseRelayService
{
    Task<ErrorOr<Success>> RelayLicenseAsync(string manufacturer);
}
