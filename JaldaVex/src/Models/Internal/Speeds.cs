/*
 * Tracks GPS speed samples in batches, along with urban and extra-urban counts and idle time.
 * Evaluate first flushes when the list reaches the configured length, or on a forced call with at
 * least two records. It then classifies the new sample and raises OnNoDrivingRegistration after
 * enough consecutive slow samples. Thresholds are read from Session.ApplicationParameters on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

using JaldaVex.Services;
using Xamarin.Forms;

namespace JaldaVex.Models.Internal
{
	public class Speeds : List<SpeedRecord>
	{
		/// <summary>
		/// Counts of samples at or below 50 and above 50, zeroed after each emitted batch.
		/// </summary>
		int urbanDrivingCount { get; set;}
		int extraurbanDrivingCount { get; set; }

		/// <summary>
		/// Consecutive samples below the minimum speed; any faster sample resets it to 0.
		/// </summary>
		int noDrivingElapsedCount { get; set; }

		public delegate void RegistrationHandler(object sender, RegistrationEventArgs re);
		public event RegistrationHandler OnRegistrationCompleted;

		public delegate void NoDrivingRegistrationHandler(object sender, EventArgs e);
		public event NoDrivingRegistrationHandler OnNoDrivingRegistration;

		public void Evaluate(SpeedRecord position, bool force)
		{
			if (position == null)
				return;

			if (this.Count >= Convert.ToInt32(Session.ApplicationParameters["DataCollecton_Speed_Array_Length"].Value) || (force && Count > 1))
			{
				RegistrationEventArgs re = new RegistrationEventArgs();

				re.StringValue = speedToString();

				if (re.StringValue.Length != 0)
				{
					re.ExtraurbanDrivingCount = this.extraurbanDrivingCount;
					re.UrbanDrivingCount = this.urbanDrivingCount;

					// The records are copied and the list cleared before the event fires, so
					// handlers receive a stable array as sender.
					SpeedRecord[] batch = new SpeedRecord[this.Count];
					this.CopyTo(batch);
					this.Clear();

					//call it here in order to avoid including al lthe 'speeds' items inside the EventArg object
					OnRegistrationCompleted.Invoke(batch, re);
					extraurbanDrivingCount = 0;
					urbanDrivingCount = 0;
				}
			}

			// The current sample is counted after any flush, so it belongs to the next batch's
			// counts.
			if (position.Speed > 50)
			{
				extraurbanDrivingCount = extraurbanDrivingCount + 1;
			}
			else
			{
				urbanDrivingCount = urbanDrivingCount + 1;
			}

			var secInterval = Convert.ToInt32(Session.ApplicationParameters["DataCollection_Frequency"].Value);
			if (position.Speed < Convert.ToDouble(Session.ApplicationParameters["DataCollection_Speed_MinValue"].Value))
			{
				noDrivingElapsedCount = noDrivingElapsedCount + 1;
				// Idle time is the sample count times the interval: an interval of 5 and a limit
				// of 60 fire on the 12th consecutive slow sample, and the count then restarts.
				if (noDrivingElapsedCount * secInterval >= Convert.ToInt32(Session.ApplicationParameters["DataCollection_NoDriving_Time_Limit"].Value))
				{
					if (!force)
					{
						OnNoDrivingRegistration.Invoke(this, new EventArgs());
					}
					noDrivingElapsedCount = 0;
				}
			}
			else
			{
				noDrivingElapsedCount = 0;
			}
		}

		public void NoRegistration()
		{
			OnNoDrivingRegistration.Invoke(this, new EventArgs());
		}

		string[] speedToString()
		{
			StringBuilder resultString = new StringBuilder();

			int count = 0;
			foreach (var row in this)
			{
				count++;

				// Each record becomes lat|lon|speed on its own line; commas are then turned into
				// dots so decimal commas from the current culture do not survive.
				resultString.Append(string.Format("{0}|{1}|{2}", row.Latitude, row.Longitude, row.Speed));

				if (count < this.Count)
				{
					resultString.Append(Environment.NewLine);
				}
			}

			resultString = resultString.Replace(",", ".");

			string s = resultString.ToString();

			// Text of 10 characters or less yields an empty array, so Evaluate skips the batch and
			// keeps the list.
			if (s.Length > 10)
			{
				return System.Text.RegularExpressions.Regex.Split(s, Environment.NewLine);
			}

			return new string[] { };
		}

	}

	public class RegistrationEventArgs : EventArgs
	{
		public RegistrationEventArgs()
		{
		}

		public string [] StringValue { get; set; }

		public double UrbanDrivingCount { get; set; }

		public double ExtraurbanDrivingCount { get; set; }
	}
}
