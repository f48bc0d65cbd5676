/*
 * Login request with fields for username-or-email and password, an access token, a Facebook id and
 * email, and the caller's source, device and version.
 */
using System;

namespace JaldaVex.Models
{
    public class LoginParam
    {
        public LoginParam()
        {

        }

        public string UsernameOrEmail { get; set; }

        public string Password { get; set; }

        public string AccessToken { get; set; }

        public long FacebookId { get; set; }

        public string FacebookEmail { get; set; }
        
        public string Source { get; set; }

        public string Device { get; set; }

        public string Version { get; set; }

    }
}
