/*
 * Software module kinds numbered alphabetically from 0; Application is the default.
 */
namespace BRIMERIO.PublicModels.Enums;

public enum M2MSoftwareModuleType
{
    Application,
    Bootloader,
    Data,
    Driver,
    Firmware
}
