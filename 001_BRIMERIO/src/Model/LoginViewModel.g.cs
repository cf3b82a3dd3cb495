// Written by hand: what the MvvmGen generator would generate for LoginViewModel (the generator is
// not available; see stubs/MvvmGen).
namespace BRIMERIO.Model
{
    partial class LoginViewModel
    {
        public string Id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public string Location
        {
            get => _location;
            set
            {
                if (_location != value)
                {
                    _location = value;
                    OnPropertyChanged("Location");
                }
            }
        }

        public string IPAddress
        {
            get => _iPAddress;
            set
            {
                if (_iPAddress != value)
                {
                    _iPAddress = value;
                    OnPropertyChanged("IPAddress");
                }
            }
        }

        public global::System.DateTime LastModified
        {
            get => _lastModified;
            set
            {
                if (_lastModified != value)
                {
                    _lastModified = value;
                    OnPropertyChanged("LastModified");
                }
            }
        }
    }
}
