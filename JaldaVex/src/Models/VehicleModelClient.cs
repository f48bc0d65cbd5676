/*
 * Plain data for a vehicle model: id, Guid, dates, name, and its brand as both id and object.
 * RootModelObject wraps a list of models, and nothing is computed.
 */
using System;
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class VehicleModelClient
    {
        public VehicleModelClient()
        {            
        }
        #region Properties
        public Int64 Id { get; set; }
        public string Guid { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string Name { get; set; }
        public Int64 VehicleBrandId { get; set; }
        public VehicleBrandClient VehicleBrand { get; set; }
        #endregion

        public class RootModelObject
        {
            #region Properties
            public List<VehicleModelClient> ListItems { get; set; }
            #endregion
        }


    }
}
