/*
 * Upload record for one driving registration; Tracker.Register builds it and sends it as the
 * EntityJson of a ParamsIn.
 */
using JaldaVex.Models.Internal;
using System;

namespace JaldaVex.Models
{
    public class DataCollectionClient
    {

        public DataCollectionClient()
        {
        }

        public long Id { get; set; }

        /// <summary>
        /// Tracker fills NumRegSpeed with the length of Speeds, DrivingTime in whole seconds, and
        /// the urban and extraurban fields from the registration's counts.
        /// </summary>
        public string DriveInSession { get; set; }
        public int NumDriveInSession { get; set; }
        public DateTime TimeStamp { get; set; }
        public int NumRegSpeed { get; set; }
        public int DrivingTime { get; set; }
        public double UrbanDrivingTime { get; set; }
        public double ExtraurbanDrivingTime { get; set; }
        public long VehicleUserId { get; set; }
        public VehicleUserClient VehicleUser { get; set; }

        public double EsimatedKM { get; set; }

        public string[] Speeds { get; set; }
        public double[] Accs { get; set; }
        public double[] Fuels { get; set; }

        public double MaxAccValue { get; set; }

        public double MaxDecValue { get; set; }

    }

}
