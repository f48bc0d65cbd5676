/*
 * Data shapes for a cluster record. ClusterClient carries an id, a Guid string, timestamps, a name
 * and its configuration as a single string. ClusterConfigurationParameters holds four ranges, each
 * with A, B and Score strings, as public fields rather than properties.
 */
using System;

namespace JaldaVex.Models
{
    public class ClusterClient
    {
        public long Id { get; set; }

        public string Guid { get; set; }

        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }

        public string Name { get; set; }
        public string ConfigurationParameters { get; set; }

        public ClusterClient()
        {
        }
    }

    public class ClusterConfigurationParameters
    {
        public string Range1_A;
        public string Range1_B;
        public string Range1_Score;
        public string Range2_A;
        public string Range2_B;
        public string Range2_Score;
        public string Range3_A;
        public string Range3_B;
        public string Range3_Score;
        public string Range4_A;
        public string Range4_B;
        public string Range4_Score;

    }

}
