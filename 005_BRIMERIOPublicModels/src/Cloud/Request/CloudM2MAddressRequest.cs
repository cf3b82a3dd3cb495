namespace BRIMERIO.PublicModels.Cloud.Request
{


    /// <summary>
    /// Address sent between managers. Unlike the records in this namespace, this is a class, so two
    /// instances compare by reference, not by value. Text fields start empty rather than null, and
    /// Wpt stays null unless set.
    /// </summary>
    public class CloudM2MAddressRequest
    {
        /// <summary>
        /// City
        /// </summary>
        public string City { get; set; } = string.Empty;

        /// <summary>
        /// Company
        /// </summary>
        public string Company { get; set; } = string.Empty;

        /// <summary>
        /// The country of the address
        /// </summary>
        public string Country { get; set; } = string.Empty;

        /// <summary>
        /// The country code (US, CA, etc...) two character.
        /// </summary>
        public string CountryCode { get; set; } = string.Empty;

        /// <summary>
        /// Language
        /// </summary>
        public string LanguageCode { get; set; } = string.Empty;

        /// <summary>
        /// State Or Province
        /// </summary>
        public string StateProvince { get; set; } = string.Empty;

        /// <summary>
        /// Zip Or PostalCode
        /// </summary>
        public string Zip { get; set; } = string.Empty;

        /// <summary>
        /// Latitude Longitude
        /// </summary>
        public CloudM2MWptRequest? Wpt { get; set; }

        /// <summary>
        /// Street the address is on.
        /// </summary>
        public string Street { get; set; } = string.Empty;
    }
}
