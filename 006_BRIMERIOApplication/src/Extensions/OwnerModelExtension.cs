using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.Extensions;

public static class OwnerModelExtension
{
    /// <summary>
    /// Writes the owner into the customer fields of an order message; other messages carry no owner.
    /// </summary>
    public static void AddToAwnSend(this OwnerModel owner, IAwnSend sendObject)
    {
        if (sendObject.Data is IAwnOrder order)
        {
            order.CustomerNumber = owner.Id;
            order.CustomerLastName = owner.LastName;
            order.CustomerFirstName = owner.FirstName;
            order.CustomerCompany = owner.Company;
            order.CustomerTitle = owner.Title;
            order.CustomerAddress = owner.Address;
            order.CustomerZipCode = owner.ZipCode;
            order.CustomerCity = owner.City;
            order.CustomerState = owner.State;
            order.CustomerTelephone = owner.Telephone;
            order.CustomerTelOffice = owner.TelOffice;
            order.CustomerMobile = owner.Mobile;
            order.CustomerFax = owner.Fax;
            order.CustomerEmail = owner.Email;
            order.CustomerComment = owner.Comment;
            order.CustomerSocialAccount = owner.SocialAccount;
            order.CustomerSocialProvider = owner.SocialProvider;
            order.CustomerVoIPAccount = owner.VoIPAccount;
            order.CustomerVoIPProvider = owner.VoIPProvider;
        }
    }
}
