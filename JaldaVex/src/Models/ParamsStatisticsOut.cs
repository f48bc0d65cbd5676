/*
 * Statistics response: a list of type names plus a list of DataPointClient series.
 */
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class ParamsStatisticsOut
    {

        // statistiche generiche
        public List<string> ListTypeStatistics { get; set; }

        public List<DataPointClient> ListStatistics { get; set; }

    }
}
