/*
 * Subtypes of M2M products in one flat list across lift, brake tester and other kinds, numbered
 * from 0 in alphabetical order, so Boge is 0 and the default and TwoPostLift is 20.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum M2MSubType
    {
        Boge,
        CameraHlt,
        Co2,
        ColumnLift,
        DigitalHlt,
        DoubleScissorLift,
        Dual,
        Empty,
        Eusama,
        FourPostLift,
        MultiPostLift,
        OnePostLift,
        PhaseShift,
        PlateBrakeTester,
        R1234Yf,
        R123A,
        RollerBrakeTester,
        ScissorLift,
        Theta,
        TwoColumnLift,
        TwoPostLift
    }
}
