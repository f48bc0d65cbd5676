/*
 * Plain data for a user profile: id, Guid, creation and change dates, name and description, with
 * nothing computed.
 */
using System;

namespace JaldaVex.Models
{
    public class UserProfile
    {
        public UserProfile()
        {            
        }
        #region Properties
        public Int64 Id { get; set; }
        public string Guid { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        #endregion
    }
}
