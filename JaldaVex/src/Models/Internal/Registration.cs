/*
 * Holds one driving registration: a speed list, an acceleration classifier, a GUID session id,
 * start and end times, and an Idle/Working/Stopped state.
 */
using System;

namespace JaldaVex.Models.Internal
{
	public class Registration
	{
		public Registration()
		{  
			Speeds = new Speeds();
			Accelerations = new AccelerationsList();

			DrivingSession = Guid.NewGuid().ToString();
			Start = DateTime.Now;

			CurrentState = RegistrationState.Idle;
		}

		public Speeds Speeds { get; set; }

		public AccelerationsList Accelerations { get; set; }

		public string DrivingSession { get; set; }

		public RegistrationState CurrentState { get; set; }

		public DateTime Start { get; set; }

		public DateTime End { get; set; }

		/// <summary>
		/// Besides clearing the data, Reset issues a new session id, a new start time and the Idle
		/// state; Clear only empties speeds and acceleration counters.
		/// </summary>
		public void Reset()
		{
			Speeds.Clear();
			Accelerations.ResetAccelerationCounters();

			DrivingSession = Guid.NewGuid().ToString();
			Start = DateTime.Now;

			CurrentState = RegistrationState.Idle;
		}

		public void Clear()
		{
			Speeds.Clear();
			Accelerations.ResetAccelerationCounters();
		}


		public void StartRegistration()
		{
			if (CurrentState != RegistrationState.Working)
			{
				CurrentState = RegistrationState.Working;
			}

		}
	
		public void StopRegistration()
		{
			CurrentState = RegistrationState.Stopped;
		}

	}
}
