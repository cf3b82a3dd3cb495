/*
 * Holds one login's fields for binding; MvvmGen generates observable properties from the
 * underscored fields, and the two Update overloads refill them from a LoginModel or from another
 * view model.
 */
using MvvmGen;
using MvvmGen.ViewModels;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Model;

[ViewModel]
public partial class LoginViewModel : ViewModelBase
{
    [Property]
    string _id = string.Empty;

    [Property]
    string _location = string.Empty;

    [Property]
    string _iPAddress = string.Empty;

    [Property]
    DateTime _lastModified = DateTime.Now;

    public LoginViewModel(LoginModel model)
    {
        Update(model);
    }
    public void Update(LoginModel model)
    {
        // The first five characters become Id and the rest become Location, so "ABCDE12" gives
        // "ABCDE" and "12".
        Id = model.Id.Substring(0, 5);
        Location = model.Id.Substring(5);
        IPAddress = model.IPAddress;
        LastModified = model.LastModified;
    }
    public void Update(LoginViewModel model)
    {
        Id = model.Id;
        Location = model.Location;
        IPAddress = model.IPAddress;
        LastModified = model.LastModified;
    }
}
