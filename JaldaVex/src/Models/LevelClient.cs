/*
 * Level record with three limit values, a priority and an enabled flag, plus a list wrapper.
 */
using System;
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class LevelClient
    {
        public LevelClient()
        {

        }

        public long Id { get; set; }
        public string Guid { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }
        public double LimitValue1 { get; set; }
        public double LimitValue2 { get; set; }
        public double LimitValue3 { get; set; }
        public int Priority { get; set; }
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Both display properties derive from IsEnabled alone, and each picks one of two fixed
        /// strings. A bound label and its colour therefore always switch together.
        /// </summary>
        public string StatusLevel { get { return this.IsEnabled ? "Sbloccato" : "Bloccato"; } }

        public string ColorStatusLevel { get { return this.IsEnabled ? "#349800" : "#333333"; } }
    }

    public class ListLevelClient
    {
        public List<LevelClient> ListItems { get; set; }
    }
}
