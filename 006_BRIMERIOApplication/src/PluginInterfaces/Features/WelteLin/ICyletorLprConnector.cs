/*
 * Declares the LPR link: a connection flag, closing, sending a capture for a registration, and
 * deleting a registration at a capture time.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

public interface ICyletorLprConnector
{
    bool LprIsConnected { get; }
    void Close();

    Task<ErrorOr<Created>> SendLprCapture(string registration, CaptureModel capture);
    Task<ErrorOr<Deleted>> DeleteLprRegistration(string registration, DateTime captureTime);
}
