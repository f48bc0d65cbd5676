/*
 * Privacy consent request: the user, three consent flags and an IP string. The user property keeps
 * its lowercase name.
 */
using Xamarin.Forms;

namespace JaldaVex.Models
{
    public class ParamsUserPrivacy
    {
        public ParamsUserPrivacy()
        {
        }

        #region PROPERTY
        public UserClient user { get; set; }

        public bool InformationPrivacy { get; set; }

        public bool MarketingPrivacy { get; set; }

        public bool NewsletterPrivacy { get; set; }

        public string IpPrivacy { get; set; }
        #endregion
    }

}
