/*
 * Plain data for a login token: id, Guid, login and logout times, the user as id, object and
 * profile name, and source, device and version strings.
 */
using System;

namespace JaldaVex.Models
{
    public class TokenClient
    {
        public TokenClient()
        {            
        }

        public Int64 Id { get; set; }
        public string Guid { get; set; }
        public DateTime LoginDate { get; set; }
        public DateTime LogoutDate { get; set; }
        public Int64 UserId { get; set; }
        public UserClient User { get; set; }
        public string UserProfileName { get; set; }
        public string Source { get; set; }
        public string Device { get; set; }
        public string Version { get; set; }

    }
}
