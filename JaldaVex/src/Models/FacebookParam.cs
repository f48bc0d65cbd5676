/*
 * Internal carrier for a Facebook access token, together with the caller's source, device and
 * version strings.
 */
using System;

namespace JaldaVex.Models
{
    class FacebookParam
    {
        public FacebookParam()
        {

        }

        public string AccessToken { get; set; }

        public string Source { get; set; }

        public string Device { get; set; }

        public string Version { get; set; }
    }
}
