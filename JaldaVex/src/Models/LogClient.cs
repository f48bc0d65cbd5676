/*
 * Log entry: time, level, source, device, version and user id, plus a section, a category, a
 * business message and the exception stack text.
 */
using JaldaVex.Models.Internal;
using Newtonsoft.Json;
using System;

namespace JaldaVex.Models
{
    public class LogClient
    {
        public LogClient()
        {
        }

        public long Id { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Level { get; set; }

        public string Source { get; set; }

        public string Device { get; set; }

        public string Version { get; set; }

        public long UserId { get; set; }

        public string Section { get; set; }

        public string Category { get; set; }

        public string MessageBusiness { get; set; }

        public string StackException { get; set; }
    }
}
