/*
 * M2M event kinds numbered alphabetically from 0; inserting one renumbers every later member.
 */
namespace BRIMERIO.PublicModels.Enums;

public enum M2MEventType
{
    Adjustment,
    CounterReset,
    FactoryCalibration,
    FactoryReset,
    Iso17020Calibration,
    Iso17025Calibration,
    Maintenance,
    Repair,
    SafetyCheck,
    Update,
    WeightCalibration
}
