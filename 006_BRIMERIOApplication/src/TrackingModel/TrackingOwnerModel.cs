using AxoNet.AwnCore.Interfaces;

namespace BRIMERIO.Application.TrackingModel;

public partial class TrackingOwnerModel
{
    /// <summary>
    /// Takes the customer fields of an order a device reports, through the properties, so a
    /// running tracker sees every change.
    /// </summary>
    public void UpdateFromAwnSend(IAwnOrder order)
    {
        LastName = order.CustomerLastName;
        FirstName = order.CustomerFirstName;
        Company = order.CustomerCompany;
        Title = order.CustomerTitle;
        Address = order.CustomerAddress;
        ZipCode = order.CustomerZipCode;
        City = order.CustomerCity;
        State = order.CustomerState;
        Telephone = order.CustomerTelephone;
        TelOffice = order.CustomerTelOffice;
        Mobile = order.CustomerMobile;
        Fax = order.CustomerFax;
        Email = order.CustomerEmail;
        Comment = order.CustomerComment;
        SocialAccount = order.CustomerSocialAccount;
        SocialProvider = order.CustomerSocialProvider;
        VoIPAccount = order.CustomerVoIPAccount;
        VoIPProvider = order.CustomerVoIPProvider;
    }
}
