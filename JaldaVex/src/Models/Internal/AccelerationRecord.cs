/*
 * Holds three double components, X, Y and Z, each starting at 0.
 */
namespace JaldaVex.Models.Internal
{
	public class AccelerationRecord
	{
		public AccelerationRecord()
		{
		}

		public double X { get; set; }

		public double Y { get; set; }

		public double Z { get; set; }
	}
}
