/*
 * Links a vehicle to a cluster, holding each both by id and as an object, with its own id, Guid
 * and dates; the second class wraps a list of these links.
 */
using System;
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class VehicleClusterClient
    {
        #region Properties
        public Int64 Id { get; set; }
        public string Guid { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Int64 ClusterId { get; set; }
        public ClusterClient Cluster { get; set; }
        public Int64 VehicleId { get; set; }
        public VehicleClient Vehicle { get; set; }
        #endregion
    }

    public class ListVehicleClusterClient
    {
        #region Properties
        public List<VehicleClusterClient> listItems { get; set; }
        #endregion
    }
}
