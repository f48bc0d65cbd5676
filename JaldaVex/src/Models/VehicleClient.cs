/*
 * Plain data for one vehicle, linking brand, model and version each by id and by object, plus
 * production and engine details and an image address. RootVehicle wraps a list of vehicles.
 */
using System;
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class VehicleClient
    {
        public VehicleClient()
        {
        }

        /// <summary>
        /// Sets only the three linked objects, so the matching id properties stay 0.
        /// </summary>
        public VehicleClient(VehicleBrandClient brand, VehicleModelClient model, VehicleVersionClient version)
        {
            this.VehicleBrand = brand;
            this.VehicleModel = model;
            this.VehicleVersion = version;
        }

        #region Properties
        public Int64 Id { get; set; }
        public string Guid { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Int64 VehicleBrandId { get; set; }
        public VehicleBrandClient VehicleBrand { get; set; }
        public Int64 VehicleModelId { get; set; }
        public VehicleModelClient VehicleModel { get; set; }
        public Int64 VehicleVersionId { get; set; }
        public VehicleVersionClient VehicleVersion { get; set; }
        public int YearProduction { get; set; }
        public int Displacement { get; set; }
        public string Supply { get; set; }
        public float AverageConsumption { get; set; }
        public string ImgUri { get; set; }

        public string ImgUriForceNoCache
        {
            // Appends the current hour after "?v=", so the address changes hourly; ImgUri
            // "car.png" read at 9:30 gives "car.png?v=9".
            get { return String.Format("{0}?v={1}", ImgUri, DateTime.Now.Hour); }
        }
        #endregion
    }

    public class RootVehicle
    {
        #region Properties
        public List<VehicleClient> ListItems { get; set; }
        #endregion
    }
}
