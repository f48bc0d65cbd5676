/*
 * Plain data for a vehicle brand: id, Guid, dates and name. RootBrand wraps a list of brands, and
 * nothing is computed.
 */
using System;
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class VehicleBrandClient
    {
        public VehicleBrandClient()
        {            
        }
        #region Properties
        public Int64 Id { get; set; }
        public string Guid { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string Name { get; set; }
        #endregion

        public class RootBrand
        {
            #region Properties
            public List<VehicleBrandClient> ListItems { get; set; }
            #endregion
        }

    }
}
