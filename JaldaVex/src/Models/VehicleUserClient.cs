/*
 * Links a user to a vehicle, each held by id and as an object, with a default flag, a list of
 * image addresses, a cluster and three weekly text fields. RootUserVehicleObject wraps a list of
 * these links.
 */
using System;
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class VehicleUserClient
    {
        public VehicleUserClient()
        {
        }

        #region Properties
        public Int64 Id { get; set; }
        public string Guid { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Int64 UserId { get; set; }
        public UserClient User { get; set; }
        public Int64 VehicleId { get; set; }
        public VehicleClient Vehicle { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// Lista Immagine vetture
        /// </summary>
        public List<string> ImgUri { get; set; }

        public Int64 ClusterId { get; set; }

        public ClusterClient Cluster { get; set; }

        /// <summary>
        /// The three weekly fields are plain strings with no parsing or defaults, and each is null
        /// until set.
        /// </summary>
        public string WeeklySuggestion
        {
            get;
            set;
        }

        public string WeeklySummary
        {
            get;
            set;
        }

        public string WeeklyFuel
        {
            get;
            set;
        }

        #endregion

        public class RootUserVehicleObject
        {
            #region Properties
            public List<VehicleUserClient> ListItems { get; set; }
            #endregion
        }
    }
}
