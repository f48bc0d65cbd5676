/*
 * One named statistic series: X labels alongside Score, Position, Speed and Acc value lists.
 * ParamsStatisticsOut carries a list of these.
 */
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class DataPointClient
    {
        public string Description { get; set; }

        public List<string> X { get; set; }

        public List<double> Score { get; set; }

        public List<double> Position { get; set; }
        public List<double> Speed { get; set; }
        public List<double> Acc { get; set; }
    }
}
