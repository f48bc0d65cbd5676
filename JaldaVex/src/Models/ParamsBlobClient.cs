/*
 * Request body naming a vehicle and a vehicle-user by id.
 */
namespace JaldaVex.Models
{
    public class ParamsBlobClient
    {
        public ParamsBlobClient()
        {
        }

        public long VehicleId { get; set; }

        public long VehicleUserId { get; set; }
    }
}
