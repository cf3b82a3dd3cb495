namespace BRIMERIO.Application.TrackingModel
{
    [global::MvvmGen.ViewModelAttribute(typeof(global::BRIMERIO.Core.Domain.OwnerModel), ModelPropertyName = "_om")]
    public partial class TrackingOwnerModel : global::MvvmGen.ViewModels.ViewModelBase
    {
        public global::BRIMERIO.Core.Domain.OwnerModel GetModel()
        {
            return _om;
        }
        
        public void SetModel(global::BRIMERIO.Core.Domain.OwnerModel om)
        {
            _om = om;
        }
        
        public TrackingOwnerModel()
        {
            OnInitialize();
        }
        
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("_om")]
        partial void OnInitialize();
        
        partial void OnInitialize()
        {
            _om = new global::BRIMERIO.Core.Domain.OwnerModel();
        }
        
        public string Id
        { 
            get => _om.Id;
            set {
                if (_om.Id != value)
                {
                    _om.Id = value;
                    OnPropertyChanged("Id"); 
                }
            }
        }
        
        public global::System.DateTime LastModified
        { 
            get => _om.LastModified;
            set {
                if (_om.LastModified != value)
                {
                    _om.LastModified = value;
                    OnPropertyChanged("LastModified"); 
                }
            }
        }
        
        public string LastName
        { 
            get => _om.LastName;
            set {
                if (_om.LastName != value)
                {
                    _om.LastName = value;
                    OnPropertyChanged("LastName"); 
                }
            }
        }
        
        public string FirstName
        { 
            get => _om.FirstName;
            set {
                if (_om.FirstName != value)
                {
                    _om.FirstName = value;
                    OnPropertyChanged("FirstName"); 
                }
            }
        }
        
        public string Address
        { 
            get => _om.Address;
            set {
                if (_om.Address != value)
                {
                    _om.Address = value;
                    OnPropertyChanged("Address"); 
                }
            }
        }
        
        public string ZipCode
        { 
            get => _om.ZipCode;
            set {
                if (_om.ZipCode != value)
                {
                    _om.ZipCode = value;
                    OnPropertyChanged("ZipCode"); 
                }
            }
        }
        
        public string City
        { 
            get => _om.City;
            set {
                if (_om.City != value)
                {
                    _om.City = value;
                    OnPropertyChanged("City"); 
                }
            }
        }
        
        public string Telephone
        { 
            get => _om.Telephone;
            set {
                if (_om.Telephone != value)
                {
                    _om.Telephone = value;
                    OnPropertyChanged("Telephone"); 
                }
            }
        }
        
        public string Fax
        { 
            get => _om.Fax;
            set {
                if (_om.Fax != value)
                {
                    _om.Fax = value;
                    OnPropertyChanged("Fax"); 
                }
            }
        }
        
        public string Comment
        { 
            get => _om.Comment;
            set {
                if (_om.Comment != value)
                {
                    _om.Comment = value;
                    OnPropertyChanged("Comment"); 
                }
            }
        }
        
        public string Company
        { 
            get => _om.Company;
            set {
                if (_om.Company != value)
                {
                    _om.Company = value;
                    OnPropertyChanged("Company"); 
                }
            }
        }
        
        public string Title
        { 
            get => _om.Title;
            set {
                if (_om.Title != value)
                {
                    _om.Title = value;
                    OnPropertyChanged("Title"); 
                }
            }
        }
        
        public string Mobile
        { 
            get => _om.Mobile;
            set {
                if (_om.Mobile != value)
                {
                    _om.Mobile = value;
                    OnPropertyChanged("Mobile"); 
                }
            }
        }
        
        public string State
        { 
            get => _om.State;
            set {
                if (_om.State != value)
                {
                    _om.State = value;
                    OnPropertyChanged("State"); 
                }
            }
        }
        
        public string TelOffice
        { 
            get => _om.TelOffice;
            set {
                if (_om.TelOffice != value)
                {
                    _om.TelOffice = value;
                    OnPropertyChanged("TelOffice"); 
                }
            }
        }
        
        public string Email
        { 
            get => _om.Email;
            set {
                if (_om.Email != value)
                {
                    _om.Email = value;
                    OnPropertyChanged("Email"); 
                }
            }
        }
        
        public string SocialAccount
        { 
            get => _om.SocialAccount;
            set {
                if (_om.SocialAccount != value)
                {
                    _om.SocialAccount = value;
                    OnPropertyChanged("SocialAccount"); 
                }
            }
        }
        
        public string SocialProvider
        { 
            get => _om.SocialProvider;
            set {
                if (_om.SocialProvider != value)
                {
                    _om.SocialProvider = value;
                    OnPropertyChanged("SocialProvider"); 
                }
            }
        }
        
        public string VoIPAccount
        { 
            get => _om.VoIPAccount;
            set {
                if (_om.VoIPAccount != value)
                {
                    _om.VoIPAccount = value;
                    OnPropertyChanged("VoIPAccount"); 
                }
            }
        }
        
        public string VoIPProvider
        { 
            get => _om.VoIPProvider;
            set {
                if (_om.VoIPProvider != value)
                {
                    _om.VoIPProvider = value;
                    OnPropertyChanged("VoIPProvider"); 
                }
            }
        }
        
        public bool ConsentGranted
        { 
            get => _om.ConsentGranted;
            set {
                if (_om.ConsentGranted != value)
                {
                    _om.ConsentGranted = value;
                    OnPropertyChanged("ConsentGranted"); 
                }
            }
        }
        
        protected global::BRIMERIO.Core.Domain.OwnerModel _om { get; set; } = null!;
    }
}
