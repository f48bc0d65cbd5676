/*
 * Plain data for a vehicle version: id, Guid, dates, name, and its model as both id and object.
 * RootVersionObject wraps a list of versions, completing the brand, model and version chain that
 * VehicleClient refers to.
 */
using System;
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class VehicleVersionClient
    {
        public VehicleVersionClient()
        {            
        }
        #region Properties
        public Int64 Id { get; set; }
        public string Guid { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string Name { get; set; }
        public Int64 VehicleModelId { get; set; }
        public VehicleModelClient VehicleModel { get; set; }
        #endregion

        public class RootVersionObject
        {
            #region Properties
            public List<VehicleVersionClient> ListItems { get; set; }
            #endregion
        }
    }
}
