/*
 * Pair of statistics: estimated kilometres and an integer driving time.
 */
namespace JaldaVex.Models
{
    public class InstantStatisticsClient
    {
        public double EsimatedKM { get; set; }

        public int DrivingTime { get; set; }
    }
}
