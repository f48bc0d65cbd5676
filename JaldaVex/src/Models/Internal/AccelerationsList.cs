/*
 * Sorts accelerometer samples into four counters using a moving average of one derived value per
 * sample. Evaluate first loads eight range bounds, from the current car's cluster configuration or
 * else from application parameters. It then reduces the sample's axes to one value, pushes it into
 * a fixed-size window, averages the window and increments every counter whose inclusive range
 * holds that average. ResetAccelerationCounters zeroes the counters and forces the bounds to be
 * reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using JaldaVex.Services;

namespace JaldaVex.Models.Internal
{
	public class AccelerationsList
	{
		double accA = 0;
		double accB = 0;
		double accC = 0;
		double accD = 0;

		/// <summary>
		/// Inclusive lower (A) and upper (B) bounds for the four ranges; they stay 0 when neither
		/// configuration source is available.
		/// </summary>
		double DataCollection_Acc_Range1_A;
		double DataCollection_Acc_Range2_A;
		double DataCollection_Acc_Range3_A;
		double DataCollection_Acc_Range4_A;

		double DataCollection_Acc_Range1_B;
		double DataCollection_Acc_Range2_B;
		double DataCollection_Acc_Range3_B;
		double DataCollection_Acc_Range4_B;

		/// <summary>
		/// Sliding window of recent derived values, capped at minAccelerationValues;
		/// ResetAccelerationCounters does not clear it.
		/// </summary>
		List<double> accelerometerHistory = new List<double>();
		DateTime startAccelerationDriving = DateTime.Now;

		double accMedium = 0;

		/// <summary>
		/// Set only after the bounds come from application parameters; while it is false, every
		/// Evaluate call loads the bounds again.
		/// </summary>
		bool control = false;

		bool useClusterNotDefault = false;
		public AccelerationsList()
		{
		}

		public double[] AccelerationResult
		{
			get
			{
				// Builds a new array on each read, so callers cannot change the counters through
				// it.
				return new double []
				{
					accA,
					accB,
					accC,
					accD
				};
			}
		}


		public void ResetAccelerationCounters()
		{
			accA = 0;
			accB = 0;
			accC = 0;
			accD = 0;

			control = false;

			useClusterNotDefault = false;


		}

		public void Evaluate(AccelerationRecord ar, int minAccelerationValues, double accMinTotalSeconds)
		{
			if (!control)
			{
				if (Session.VehicleUserList != null && Session.CurrentUserCar != null)
				{
					if (Session.CurrentUserCar.Cluster != null && !string.IsNullOrEmpty(Session.CurrentUserCar.Cluster.ConfigurationParameters))
					{
						// The cluster path sets useClusterNotDefault but not control, so this JSON
						// is parsed again on each later call.
						ClusterConfigurationParameters cc = JsonConvert.DeserializeObject<ClusterConfigurationParameters>(Session.CurrentUserCar.Cluster.ConfigurationParameters);

						DataCollection_Acc_Range1_A = Convert.ToDouble(cc.Range1_A);
						DataCollection_Acc_Range2_A = Convert.ToDouble(cc.Range2_A);
						DataCollection_Acc_Range3_A = Convert.ToDouble(cc.Range3_A);
						DataCollection_Acc_Range4_A = Convert.ToDouble(cc.Range4_A);
						DataCollection_Acc_Range1_B = Convert.ToDouble(cc.Range1_B);
						DataCollection_Acc_Range2_B = Convert.ToDouble(cc.Range2_B);
						DataCollection_Acc_Range3_B = Convert.ToDouble(cc.Range3_B);
						DataCollection_Acc_Range4_B = Convert.ToDouble(cc.Range4_B);

						useClusterNotDefault = true;
					}
				}

				if (!useClusterNotDefault)
				{
					if (Session.ApplicationParameters != null && Session.ApplicationParameters.Count > 0)
					{
						DataCollection_Acc_Range1_A	= Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_Range1_A"].Value);
						DataCollection_Acc_Range2_A = Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_Range2_A"].Value);
						DataCollection_Acc_Range3_A = Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_Range3_A"].Value);
						DataCollection_Acc_Range4_A = Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_Range4_A"].Value);

						DataCollection_Acc_Range1_B = Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_Range1_B"].Value);
						DataCollection_Acc_Range2_B = Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_Range2_B"].Value);
						DataCollection_Acc_Range3_B = Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_Range3_B"].Value);
						DataCollection_Acc_Range4_B = Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_Range4_B"].Value);

						control = true;
					}
				}

			}

			// Absolute values are written back into the record, so the caller's object is changed.
			ar.X = Math.Abs(ar.X);
			ar.Y = Math.Abs(ar.Y);
			ar.Z = Math.Abs(ar.Z);

			double total = 0;

			List<double> axes = new List<double>();
			axes.Add(ar.X);
			axes.Add(ar.Y);
			axes.Add(ar.Z);
			double sum = axes.Sum();

			// With sum above 1, total reduces to |1 - largest axis|: X 0.3, Y 0.2, Z 1.2 gives sum
			// 1.7, g 0.7 and total 0.5 - 0.7 = -0.2, then 0.2. At or below 1 it is the sum of the
			// two smaller axes.
			double g = 0;
			if (sum > 1)
			{
				g = sum - 1;
			}


			if (ar.X == axes.Max())
			{
				total = (ar.Y + ar.Z) - g;
			}

			if (ar.Y == axes.Max())
			{
				total = (ar.X + ar.Z) - g;
			}

			if (ar.Z == axes.Max())
			{
				total = (ar.Y + ar.X) - g;
			}

			total = Math.Abs(total);

			// minAccelerationValues must be at least 1, otherwise RemoveAt(0) runs on an empty
			// list.
			if (accelerometerHistory.Count < minAccelerationValues)
			{
				accelerometerHistory.Add(total);
			}
			else
			{
				accelerometerHistory.RemoveAt(0);
				accelerometerHistory.Add(total);
			}


			if (accelerometerHistory.Count > 0)
			{
				accMedium = accelerometerHistory.Sum() / accelerometerHistory.Count;
				accMedium = Math.Abs(accMedium);
			}

			// Ranges are tested independently, so overlapping ranges can increment more than one
			// counter for the same sample.
			if (accMedium >= DataCollection_Acc_Range1_A && accMedium <= DataCollection_Acc_Range1_B)
			{
				accA += 1;
			}

			if (accMedium >= DataCollection_Acc_Range2_A && accMedium <= DataCollection_Acc_Range2_B)
			{
				accB += 1;
			}

			if (accMedium >= DataCollection_Acc_Range3_A && accMedium <= DataCollection_Acc_Range3_B)
			{
				accC += 1;
			}

			if (accMedium >= DataCollection_Acc_Range4_A && accMedium <= DataCollection_Acc_Range4_B)
			{
				accD += 1;
			}
		}
	}


}
