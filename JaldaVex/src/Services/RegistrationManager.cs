/*
 * Declares the driving mode, driver or passenger, and the tracker lifecycle states.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;

namespace JaldaVex.Services
{
	public enum DrivingMode
	{
		Driver, Passenger
	}


	public enum TrackerState
	{
		Idle, Working, Stopped, Paused
	}
}
