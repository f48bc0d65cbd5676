/*
 * Gathers string keys for values such as login data, privacy acceptance, vehicle and tutorial
 * state. It also holds the message names that senders and subscribers of MessagingCenter must
 * share, as BannerManager does with the timer-elapsed one. A message reaches only subscribers
 * registered under the same string, so both sides should use these constants rather than retyping
 * the text.
 */
namespace JaldaVex.Services
{
    public class LocalSettings
    {

        public const string LOGIN_USERNAME = "LOGIN_USERNAME";
        public const string LOGIN_PASSWORD="LOGIN_PASSWORD";
        public const string LOGIN_TOKEN = "LOGIN_TOKEN";
        public const string LOGIN_USER = "LOGIN_USER";
        public const string ISPRIVACY_ACCEPTED = "ISPRIVACY_ACCEPTED";

        public const string LOGIN_CONNECTEDUSER = "LOGIN_CONNECTEDUSER";
        public const string URL_TYPE = "URL_TYPE";
        /// <summary>
        /// The value differs from the name: this key is the text "VEHICLE_USER", just as
        /// INFODATIOGGI is the text "INFO".
        /// </summary>
        public const string VEHICLE_ID = "VEHICLE_USER";
        public const string INFODATIOGGI = "INFO";
        public const string SETTING = "SETTING";

        public const string TUTORIAL = "TUTORIAL";

        /// <summary>
        /// Messages go out and come in under the text "MESSAGING_CENTER_VEHICLE_CHANGED", not under
        /// this constant's own name.
        /// </summary>
        public const string MESSAGING_CENTER_REFRESH_CAROUSEL = "MESSAGING_CENTER_VEHICLE_CHANGED";
        public const string MESSAGING_CENTER_FRIENDSHIP_ACCEPTED = "MESSAGING_CENTER_FRIENDSHIP_ACCEPTED";
        public const string MESSAGING_CENTER_FRIENDSHIP_REFUSED = "MESSAGING_CENTER_FRIENDSHIP_REFUSED";
        public const string MESSAGING_CENTER_NEW_FRIEND = "MESSAGING_CENTER_NEW_FRIEND";
        public const string MESSAGING_CENTER_ISPRIVACY_ACCEPTED = "MESSAGING_CENTER_ISPRIVACY_ACCEPTED";
        public const string MESSAGING_CENTER_LOCATION_UPDATE = "MESSAGING_CENTER_LOCATION_UPDATE";
        public const string MESSAGING_CENTER_LOCATION_START_REGISTRATION = "MESSAGING_CENTER_LOCATION_START_REGISTRATION";
        public const string MESSAGING_CENTER_LOCATION_SOFT_REGISTRATION = "MESSAGING_CENTER_LOCATION_SOFT_REGISTRATION";
        public const string MESSAGING_CENTER_LOCATION_STOP_REGISTRATION = "MESSAGING_CENTER_LOCATION_STOP_REGISTRATION";
        public const string MESSAGING_CENTER_TIMER_START = "MESSAGING_CENTER_TIMER_START";
        public const string MESSAGING_CENTER_TIMER_ELAPSED = "MESSAGING_CENTER_TIMER_ELAPSED";
        public const string MESSAGING_CENTER_SWIPE_EVENT = "MESSAGING_CENTER_SWIPE_EVENT";
        public const string UPDATE_USER_PROFILE = "UPDATE_USER_PROFILE";

    }
}
