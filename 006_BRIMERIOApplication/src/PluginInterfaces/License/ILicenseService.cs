/*
 * Authenticates DMS, equipment and LPR camera logins through three overloads and reports how long
 * a license stays valid.
 */
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.PluginInterfaces.License;

public interface ILicenseService
{
    LoginResponse Authenticate(LoginRequest login);
    EquipmentLoginResponse Authenticate(EquipmentLoginRequest login);
    LprCameraLoginResponse Authenticate(LprCameraLoginRequest login);
    /// <summary>
    /// Because type is passed by ref, the callee can change the caller's variable. The nullable
    /// return allows no date at all.
    /// </summary>
    DateTime? IsValidUntil(ref string type, string ld, string name, bool isDms, bool isEquipment, bool isCamera);
}
