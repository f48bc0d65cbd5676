/*
 * Builds an error or info record from the caller's message, exception and section names plus the
 * device's platform and version, then posts it to the backend without the caller waiting for an
 * answer. A single lazily created instance exposes three entry points that differ only in level,
 * token, endpoint and user id. ServiceClient calls back into Log from its catch blocks, so a
 * failed request is also reported remotely.
 */
using JaldaVex.Models;
using Plugin.DeviceInfo;
using System;

namespace JaldaVex.Services
{
    public class Logger
    {
        static Logger log;
       
        private Logger() 
        {
            

        }

        /// <summary>
        /// Created on the first read and reused afterwards; with the constructor private, this
        /// property is the only way to get an instance.
        /// </summary>
        public static Logger INSTANCE
        {
            get
            {
                if (log == null)
                {
                    log = new Logger();
                }
                return log;
            }
        }

        /// <summary>
        /// For use without a user session: sends with the fixed API_TOKEN to the LogApp endpoint
        /// and always records user id 0. Being async void, the caller cannot await it or see the
        /// WSResult, which is discarded.
        /// </summary>
        public async void LogWithoutAuth(string businessMessage, Exception ex, string applicationSection, string functionSection)
        {
            LogClient log = new LogClient();
            var DeviceInfo = CrossDeviceInfo.Current;

            log.Id = 0;
            log.TimeStamp = DateTime.Now;
            log.Level = "ERROR";
            log.Source = "APP";
            log.Device = DeviceInfo.Platform.ToString();
            log.Version = DeviceInfo.Version.ToString();
            log.UserId = 0;
            log.Section = functionSection;
            // Category is cut to 30 characters: "JaldaVex.Services.ServiceClient" (31 characters)
            // is stored as "JaldaVex.Services.ServiceClien". A null applicationSection throws
            // here, before anything is sent.
            log.Category = applicationSection.Length > 30 ? applicationSection.Substring(0, 30) : applicationSection;
            log.MessageBusiness = businessMessage;

            // With an inner exception only its message is kept; otherwise ToString gives type,
            // message and stack trace. A null ex leaves StackException unset.
            if (ex != null)
                log.StackException = ex.InnerException != null ? ex.InnerException.Message : ex.ToString();

            var wsRequestResult = await ServiceClient.SendData(Session.API_TOKEN, "LogApp", log);
        }

        /// <summary>
        /// Main error logger, sending with the session's AUTH_TOKEN to the Log endpoint; the catch
        /// blocks in ServiceClient report through it.
        /// </summary>
        public async void Log(string businessMessage, Exception ex, string applicationSection, string functionSection)
        {
            LogClient log = new LogClient();
            var DeviceInfo = CrossDeviceInfo.Current;

            log.Id = 0;
            log.TimeStamp = DateTime.Now;
            log.Level = "ERROR";
            log.Source = "APP";
            log.Device = DeviceInfo.Platform.ToString();
            log.Version = DeviceInfo.Version.ToString();
            // Falls back to 0 when no user is connected, the same id LogWithoutAuth always writes.
            log.UserId = Session.ConnectedUser != null ? Session.ConnectedUser.Id : 0;
            log.Section = functionSection;
            log.Category = applicationSection.Length > 30 ? applicationSection.Substring(0, 30) : applicationSection;
            log.MessageBusiness = businessMessage;
            if (ex!=null)
                log.StackException = ex.InnerException != null ? ex.InnerException.Message : ex.ToString();
            // SendData reports its own exceptions through Log, but not those of a "Log" send.
            var wsRequestResult = await ServiceClient.SendData(Session.AUTH_TOKEN, "Log", log);
        }

        /// <summary>
        /// Same record as Log but at level INFO, with the caller's free-text detail stored in the
        /// StackException field instead of exception text.
        /// </summary>
        public async void LogInfo(string businessMessage, string detail, string applicationSection, string functionSection)
        {
            LogClient log = new LogClient();
            var DeviceInfo = CrossDeviceInfo.Current;

            log.Id = 0;
            log.TimeStamp = DateTime.Now;
            log.Level = "INFO";
            log.Source = "APP";
            log.Device = DeviceInfo.Platform.ToString();
            log.Version = DeviceInfo.Version.ToString();
            log.UserId = Session.ConnectedUser != null ? Session.ConnectedUser.Id : 0;
            log.Section = functionSection;
            log.Category = applicationSection.Length > 30 ? applicationSection.Substring(0, 30) : applicationSection;
            log.MessageBusiness = businessMessage;
            log.StackException= detail;

            var wsRequestResult = await ServiceClient.SendData(Session.AUTH_TOKEN, "Log", log);
        }



    }
}
