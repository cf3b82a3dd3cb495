// Stand-in for the NETMAN client SDK (AxoNet.AwnCore), written from its callers in this repository.
// The enums carry the member names the callers use; the numbers are the stand-in's own.

namespace AxoNet.AwnCore;

public enum AwnReferenceId
{
    RefOrder,
    RefVehicleId,
    RefEcho,
    RefConfigFull,
    RefConfigActive,
    RefSetpoint,
    RefM2MData,
    RefNotification,
    RefHeaderN,
    Attribute,
    Netman
}

public enum AwnOperation
{
    OprNop,
    OprInsert,
    OprUpdate,
    OprEditEnd,
    OprDelete,
    OprQuery,
    Manufacturer,
    Update = OprUpdate,
    Delete = OprDelete
}

public enum AwnHeaderId
{
    Undefined,
    Lpr
}

public enum AwnDIQuality
{
    AtMostOnce,
    AtLeastOnce,
    ExactlyOnce
}

public enum AwnDOQuality
{
    AtMostOnce,
    AtLeastOnce,
    ExactlyOnce
}

public enum AwnOrderState
{
    Undefined,
    Initiated,
    Accepted,
    Active,
    Activated,
    Completed,
    Cancelled,
    Deleted,
    Error,
    Terminated,
    NotProcessed
}

public enum AwnResult
{
    Undefined,
    Ok,
    CanceledBySupplier,
    InitialDipMissing,
    CanceledByNetwork,
    CanceledByRefinery,
    CanceledByDriver,
    UnloadingNotPossible
}

public enum AwnAmountUnit
{
    Undefined,
    Litres,
    NormalLitres,
    Kilograms
}

public enum AwnAxle
{
    NoAxles,
    Single,
    Tandem
}

public enum AwnBrakeControl
{
    NoBrakeControl,
    Manual,
    Hydraulic,
    Air
}

public enum AwnBrakeType
{
    NoBrakeInfo,
    ServiceBrakeSystem,
    EmergencyBrakeSystem,
    ParkingBrakeSystem,
    RetarderBrakeSystem,
    OtherBrake
}

public enum AwnWeightUnit
{
    Unknown,
    Lbs,
    UsTon,
    MetricTon
}

public enum AwnTransmission
{
    Unknown,
    Manual,
    Automatic
}

public enum AwnVehicleUse
{
    Unknown,
    Commercial,
    Personal,
    Government,
    Military,
    RestrictedUse,
    Recreational,
    OutOfService
}

public enum AwnFuel
{
    Undefined,
    AdBlue,
    Additive,
    AdditiveRed,
    AeroDiesel,
    Alcohol,
    Animal,
    AvGas100,
    Battery,
    Benzin,
    BiPropFuel,
    BioDiesel,
    Biodiesel,
    CNG,
    ChargeCapacitor,
    Diesel,
    Dsel,
    E85,
    EDieselMB,
    EDieselV,
    Electric,
    Ethanol,
    ExternalElectric,
    ExternalShaft,
    FK,
    Flywheel,
    FuelCell,
    FuelOil,
    FullHybrid,
    GLP,
    Gas,
    GasSpark,
    Gasoline,
    GearOil,
    HXO,
    HandelsDiesel,
    HeatingOil,
    HumanPower,
    Hydra,
    Hydraulic,
    Hydrogen,
    IE10,
    IE5,
    IE95,
    IEOCty,
    InternalAirDie,
    InternalCombustionElectric,
    JetDieselStandard,
    JetFuel,
    Kerosene,
    LKWDiesel,
    LowOil,
    Lpg,
    M95E10,
    M95E5,
    Methanol,
    MotorCarb,
    Multiple,
    Natural_Gas,
    NoFuelBuilt,
    NoWaxDiesel,
    NormalCarb,
    Nuclear,
    OilOrBio,
    Other,
    P98,
    PUOil,
    ParafinOil,
    PlugInHybrid,
    PremiumCarb,
    Propane,
    SE95,
    SE98,
    SelectCarb95,
    SolarPower,
    SpaceCraft,
    SpaltOil,
    Steam,
    SuperCarb,
    TestFuel,
    TireOrTrack,
    UltraDiesel,
    Unknown,
    VegetableOil,
    VehiclePetrol,
    Wind
}
