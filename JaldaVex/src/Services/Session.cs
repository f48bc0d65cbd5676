/*
 * Holds process-wide static state shared across the app: tokens, the backend address, the
 * connected user, vehicle data, settings and cached lookup data. Values are plain static members,
 * so anything set is seen by every later reader, for example ConnectedUser and AUTH_TOKEN read by
 * Logger and Base_Url read by ServiceClient. Several getters build a default object on first read,
 * and assigning null makes the next read build a fresh one.
 */
using System;
using System.Collections.Generic;
using JaldaVex.Models;
using JaldaVex.Models.Internal;
using JaldaVex.Views;
using Plugin.LocalNotifications;

namespace JaldaVex.Services
{
    public static class Session
    {
        /// <summary>
        /// Fixed token sent by LogWithoutAuth, in place of the per-user AUTH_TOKEN that Log and
        /// LogInfo send.
        /// </summary>
        public const string API_TOKEN = "YOUR_API_TOKEN";
        static TabbedPageBar currentTabPage;
        static string firabaseUserToken;
        public const int PAGING_SIZE_SMALL = 30;
        public const int PAGING_SIZE_MEDIUM = 200;
        public const int PAGING_SIZE_LARGE = 1000;
        public const int ACTUAL_VERSION = 3;

        public const string PROD_BASE_URL = "https://portal.backend.example/api/WebServices";
        public const string TEST_BASE_URL = "https://test.backend.example/api/WebServices";

        public static DrivingMode DriverMode { get; set; }
        public static TabbedPageBar CurrentTabPage
        {
            get
            {
                return currentTabPage;
            }
            set
            {
                currentTabPage = value;
            }
        }
       
        /// <summary>
        /// Read by Log and LogInfo at each call, so a changed token applies to the next record
        /// sent.
        /// </summary>
        public static string AUTH_TOKEN { get; set; }
        public static string FirabaseUserToken
        {
            get
            {
                return firabaseUserToken;
            }
            set
            {
                firabaseUserToken = value;
            }
        }
        /// <summary>
        /// No default value. Until it is set, URLs reduce to "/method" and every request fails into
        /// the catch path. When the environment variable JALDAVEX_BASE_URL is set, its value is
        /// answered instead, so the app can be pointed at another server; assignments still apply
        /// when it is not set.
        /// </summary>
        public static string Base_Url
        {
            get
            {
                return Environment.GetEnvironmentVariable("JALDAVEX_BASE_URL") ?? base_Url;
            }
            set
            {
                base_Url = value;
            }
        }
        private static string base_Url;

       

        public static List<VehicleUserClient> VehicleUserList { get; set; }
        public static VehicleUserClient CurrentUserCar;

        public static UserClient ConnectedUser { get; set; }

        static Registration registration;
        public static Registration Registration
        {
            get
            {
                if (registration == null)
                    registration = new Registration();
                return registration;
            }

            set
            {
                registration = value;
            }
        }

        public static VehicleUserClient MigrationVehicle;
        public static String ImagePath { get; set; }
        public static ListVehicleClusterClient ListVehicleCluster { get; set; }
        public static ListLevelClient ListLevel { get; set; }
        public static String EstimatedKM { set; get; }
        public static String DrivingTime { set; get; }
        public static string ProfileImage { get; set; }

        public static RangeKmOre Range { get; set; }

        static Tracker tracker;

        /// <summary>
        /// The same Tracker is returned until another one is assigned, so all readers share its
        /// state.
        /// </summary>
        public static Tracker Tracker
        {
            get
            {
                if (tracker == null)
                {
                    tracker = new Tracker();
                }
                return tracker;
            }
            set
            {
                tracker = value;
            }
        }
        

        /// <summary>
        /// Joins pairs as key:value separated by a bar: {a:1, b:2} first gives "a:1|b:2|", then the
        /// trailing bar is cut to "a:1|b:2". An empty dictionary gives "", and pair order follows
        /// the dictionary's enumeration.
        /// </summary>
        public static String OnStringHashtable(Dictionary<String, String> filter)
        {
            String ret = "";
            foreach (KeyValuePair<String, String> pair in filter)
            {
                ret = ret + pair.Key + ":" + pair.Value + "|";
            }
            // Any non-empty result contains at least ":|", so this always removes the final bar;
            // only the empty string skips it.
            if (ret.Length > 1)
            {
                ret = ret.Substring(0, ret.Length - 1);
            }
            return ret;
        }

        static UserSetting userSetting;
        public static UserSetting UserSetting
        {
            get
            {
                if (userSetting == null)
                {
                    userSetting = new UserSetting();
                    // Defaults used until a UserSetting is assigned: automatic mode, battery level
                    // 40 and charging on.
                    userSetting.Mode = ModeType.Auto;
                    userSetting.LevelBattery = 40;
                    userSetting.Charging = true;
                }
                return userSetting;
            }
            set
            {
                userSetting = value;
            }
        }

        static Dictionary<string, ParametersClient> applicationParameters;

        /// <summary>
        /// Never returns null: a missing or null-assigned dictionary is replaced by an empty one on
        /// read.
        /// </summary>
        public static Dictionary<string, ParametersClient> ApplicationParameters
        {
            get
            {
                if (applicationParameters == null)
                {
                    applicationParameters = new Dictionary<string, ParametersClient>();
                }
                return applicationParameters;
            }
            set
            {
                applicationParameters = value;
            }
        }
    }

}
