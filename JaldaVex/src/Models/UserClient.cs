/*
 * Plain data classes for a user. UserClient carries identity, contact, profile, privacy consent
 * and device details, and holds several links both as an id and as the linked object:
 * UserProfileId and UserProfile, LevelId and Level, CompanyId and Company. UserClientList wraps a
 * list of users, and UserFacebookClient holds a separate, smaller set of user fields. Only
 * ImgUriForceNoCache computes anything.
 */
using System;
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class UserClient
    {
        public UserClient()
        {
        }
        #region Properties
        public Int64 Id { get; set; }
        public string Guid { get; set; }
        public string Code { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Nickname { get; set; }
        public string FacebookId { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// Nullable, unlike the other dates, so an unknown birth date stays null; Years is a
        /// separate int that nothing here derives from it.
        /// </summary>
        public DateTime? BirthDate { get; set; }
        public int Years { get; set; }
        public string Gender { get; set; }
        public int YearPatentRelease { get; set; }
        public string Profession { get; set; }
        public DateTime LastDateChangePassword { get; set; }
        public DateTime LastDateAccess { get; set; }
        public bool Active { get; set; }
        public Int64 UserProfileId { get; set; }
        public UserProfile UserProfile { get; set; }
        public string UserProfileName { get; set; }
        public string Password { get; set; }
        public Int32 Score { get; set; }
        public string FCMDevice { get; set; }
        public Int64 LevelId { get; set; }
        public LevelClient Level { get; set; }
        /// <summary>
        /// Immagine profilo
        /// </summary>
        public string ImgUri { get; set; }

        /// <summary>
        /// Appends the current hour as a query value, so the address changes once an hour and
        /// caches keyed on it refresh at most hourly. ImgUri "a.png" read at 14:05 gives
        /// "a.png?v=14", and a null ImgUri gives "?v=14".
        /// </summary>
        public string ImgUriForceNoCache
        {
            get { return String.Format("{0}?v={1}", ImgUri, DateTime.Now.Hour); }
        }

        /// <summary>
        /// Tipologia OS smartphone
        /// </summary>
        public string OSType
        {
            get;
            set;
        }

        public string OSVersion
        {
            get;
            set;
        }

        public string AppVersion
        {
            get;
            set;
        }

        public bool InformationPrivacy { get; set; }
        public bool MarketingPrivacy { get; set; }
        public bool NewsletterPrivacy { get; set; }
        public string IpPrivacy { get; set; }
        public DateTime AcceptedPrivacyDateTime { get; set; }

        /// <summary>
        /// Kept alongside Company; nothing here keeps the id and the object in step.
        /// </summary>
        public Int64 CompanyId { get; set; }

        public Company Company {get;set;}


        #endregion
    }

    public class UserClientList
    {
        public UserClientList()
        {
        }

        #region Properties
        public List<UserClient> ListItems { get; set; }
        #endregion
    }

    public class UserFacebookClient
    {
        public UserFacebookClient()
        {            
        }
        public Int64 Id { get; set; }
        public string First_Name { get; set; }
        public string Last_Name { get; set; }
        public string Email { get; set; }
        public string Gender { get; set; }
        public string Locale { get; set; }
        public string Link { get; set; }

    }
}
