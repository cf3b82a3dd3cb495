// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): the order position record a message carries.
// An order record also carries its vehicle (the IAwnVehicle members) and its owner (Customer*),
// as the callers send one order message with vehicle and owner added to it.

namespace AxoNet.AwnCore.Interfaces;

public interface IAwnOrder : IAwnVehicle
{
    string VehicleDBNumber { get; set; }
    string VehicleIdentificationNumber { get; set; }
    string OrderDId { get; set; }
    string OrderPlannedDLoc { get; set; }
    string OrderRealDLoc { get; set; }
    AwnDateTime OrderPlannedStart { get; set; }
    AwnDateTime OrderPlannedEnd { get; set; }
    AwnDateTime OrderRealStart { get; set; }
    AwnDateTime OrderRealEnd { get; set; }
    string OrderPlannedWorker { get; set; }
    string OrderPlannedWorkerCode { get; set; }
    string OrderPlannedGroup { get; set; }
    string OrderRealWorker { get; set; }
    string OrderRealWorkerCode { get; set; }
    string OrderRealGroup { get; set; }
    string OrderDescription { get; set; }
    string OrderComment { get; set; }
    string OrderSecurityToken { get; set; }
    AwnOrderState OrderState { get; set; }
    AwnResult ResultCode { get; set; }
    string ItemNumber { get; set; }
    AwnAmountUnit AmountUnit { get; set; }
    double NominalAmount { get; set; }
    double ActualAmount { get; set; }
    AwnDateTime NextInspection { get; set; }
    string GeneralUserId { get; set; }
    string ExpertiseNumber { get; set; }
    string MotorVehicleExpert { get; set; }

    string CustomerNumber { get; set; }
    string CustomerLastName { get; set; }
    string CustomerFirstName { get; set; }
    string CustomerCompany { get; set; }
    string CustomerTitle { get; set; }
    string CustomerAddress { get; set; }
    string CustomerZipCode { get; set; }
    string CustomerCity { get; set; }
    string CustomerState { get; set; }
    string CustomerTelephone { get; set; }
    string CustomerTelOffice { get; set; }
    string CustomerMobile { get; set; }
    string CustomerFax { get; set; }
    string CustomerEmail { get; set; }
    string CustomerComment { get; set; }
    string CustomerSocialAccount { get; set; }
    string CustomerSocialProvider { get; set; }
    string CustomerVoIPAccount { get; set; }
    string CustomerVoIPProvider { get; set; }
    bool CustomerConsentGranted { get; set; }
}
