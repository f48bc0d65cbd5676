/*
 * One GPS sample: latitude, longitude, speed and the time it was taken.
 */
using System;

namespace JaldaVex.Models.Internal
{
    public class SpeedRecord
    { 
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Speed { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
