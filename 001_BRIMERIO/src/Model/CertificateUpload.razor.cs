/*
 * Holds certificate upload input, and setting the password also recomputes whether one was given.
 */
namespace BRIMERIO.Model
{
    public class CertUploadModel
    {
        private string _certPassword;

        public string CertPassword
        {
            get => _certPassword;
            set
            {
                _certPassword = value;
                // Null, empty or whitespace-only values count as no password.
                HasCertPw = !string.IsNullOrWhiteSpace(value);
            }
        }

        public bool HasCertPw { get; set; } = true;

        public bool HasCertFile { get; set; } = true;
    }

}
