/*
 * M2M product kinds numbered alphabetically from 0, so Ac is the default.
 */
namespace BRIMERIO.PublicModels.Enums;

public enum M2MProductType
{
    Ac,
    Atf,
    Brake,
    Control,
    Gas,
    Hlt,
    Lift,
    Obd,
    ParticleCounter,
    Smoke,
    Suspension
}
