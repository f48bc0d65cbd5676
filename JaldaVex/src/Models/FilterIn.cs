/*
 * Filter request whose Time string holds a date range, which GetDateFrom and GetDateTo parse.
 */
using System;

namespace JaldaVex.Models
{
    public class FilterIn
    {
        public FilterIn()
        { }

        public long Id1 { get; set; }

        public long Id2 { get; set; }

        public string Type { get; set; }

        public string Time { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// Time must have the form day/month/year-day/month/year. The part before the dash is split
        /// on slashes, with index 2 as the year, 1 as the month and 0 as the day. A missing part or
        /// a non-number throws.
        /// </summary>
        public DateTime GetDateFrom()
        {
            string DATA_DA = Time.Split('-')[0];

            return new DateTime(int.Parse(DATA_DA.Split('/')[2]), int.Parse(DATA_DA.Split('/')[1]), int.Parse(DATA_DA.Split('/')[0]));
        }

        public DateTime GetDateTo()
        {
            string DATA_A = Time.Split('-')[1];

            return new DateTime(int.Parse(DATA_A.Split('/')[2]), int.Parse(DATA_A.Split('/')[1]), int.Parse(DATA_A.Split('/')[0]));
        }
    }
}
