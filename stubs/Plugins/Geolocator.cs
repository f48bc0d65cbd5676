// Stand-in for Xam.Plugin.Geolocator: while listening, replays the track file the host named with Drive.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		// Metres per second.
		public double Speed { get; set; }
		public DateTimeOffset Timestamp { get; set; }
	}

	public class PositionEventArgs : EventArgs
	{
		public PositionEventArgs(Position position)
		{
			Position = position;
		}

		public Position Position { get; }
	}

	public class PositionErrorEventArgs : EventArgs
	{
	}

	public enum ActivityType
	{
		Other,
		AutomotiveNavigation
	}

	public class ListenerSettings
	{
		public ActivityType ActivityType { get; set; }
		public bool AllowBackgroundUpdates { get; set; }
		public bool DeferLocationUpdates { get; set; }
		public double? DeferralDistanceMeters { get; set; }
		public TimeSpan? DeferralTime { get; set; }
		public bool ListenForSignificantChanges { get; set; }
		public bool PauseLocationUpdatesAutomatically { get; set; }
	}

	public interface IGeolocator
	{
		event EventHandler<PositionEventArgs> PositionChanged;
		event EventHandler<PositionErrorEventArgs> PositionError;
		double DesiredAccuracy { get; set; }
		bool IsListening { get; }
		bool IsGeolocationAvailable { get; }
		bool IsGeolocationEnabled { get; }
		Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
		Task<bool> StopListeningAsync();
	}

	public static class GeolocatorUtils
	{
		public enum DistanceUnits
		{
			Kilometers,
			Miles
		}

		// Great-circle distance (haversine).
		public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units = DistanceUnits.Miles)
		{
			double radius = units == DistanceUnits.Kilometers ? 6371.0 : 3958.8;
			double dLat = Radians(latitudeEnd - latitudeStart);
			double dLon = Radians(longitudeEnd - longitudeStart);
			double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Radians(latitudeStart)) * Math.Cos(Radians(latitudeEnd)) * Math.Pow(Math.Sin(dLon / 2), 2);
			return 2 * radius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
		}

		static double Radians(double degrees) => degrees * Math.PI / 180;
	}
}

namespace Plugin.Geolocator
{
	public static class CrossGeolocator
	{
		static readonly TrackReplay replay = new TrackReplay();

		public static bool IsSupported => true;

		public static IGeolocator Current => replay;

		// Real time between two replayed fixes.
		public static TimeSpan ReplayInterval { get; set; } = TimeSpan.FromMilliseconds(300);

		// Host hook: names the track to replay (CSV lines: seconds,latitude,longitude,speed m/s;
		// a header line and # comments are skipped). It starts now if listening, else when
		// listening starts.
		public static void Drive(string trackCsvPath)
		{
			var rows = new List<double[]>();
			foreach (var line in File.ReadAllLines(trackCsvPath))
			{
				var fields = line.Split(',');
				if (line.TrimStart().StartsWith("#") || !double.TryParse(fields[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
					continue;
				if (fields.Length < 4)
					throw new FormatException(trackCsvPath + ": expected seconds,latitude,longitude,speed in \"" + line + "\"");
				rows.Add(fields.Take(4).Select(f => double.Parse(f, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray());
			}
			replay.Drive(rows);
		}
	}

	// Stopping pauses the replay and listening again goes on from the next row, so the app's
	// stop-and-restart of the listener (a new interval) does not replay the track from the start.
	// Timestamps are the time the replay first started plus the row's seconds.
	class TrackReplay : IGeolocator
	{
		readonly object gate = new object();
		List<double[]> rows = new List<double[]>();
		int next;
		DateTimeOffset? start;
		CancellationTokenSource running;

		public event EventHandler<PositionEventArgs> PositionChanged;

		// Never raised: the replay has no errors to report.
		public event EventHandler<PositionErrorEventArgs> PositionError { add { } remove { } }

		public double DesiredAccuracy { get; set; } = 100;
		public bool IsListening { get; private set; }
		public bool IsGeolocationAvailable => true;
		public bool IsGeolocationEnabled => true;

		public void Drive(List<double[]> track)
		{
			lock (gate)
			{
				rows = track;
				next = 0;
				start = null;
				if (IsListening)
					Run();
			}
		}

		public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
		{
			lock (gate)
			{
				if (!IsListening)
				{
					IsListening = true;
					Run();
				}
			}
			return Task.FromResult(true);
		}

		public Task<bool> StopListeningAsync()
		{
			lock (gate)
			{
				IsListening = false;
				running?.Cancel();
				running = null;
			}
			return Task.FromResult(true);
		}

		// Called under the lock: replaces any replay under way by one from the next row.
		void Run()
		{
			running?.Cancel();
			var token = (running = new CancellationTokenSource()).Token;
			Task.Run(async () =>
			{
				while (true)
				{
					Position position;
					lock (gate)
					{
						if (token.IsCancellationRequested || next >= rows.Count)
							return;
						var row = rows[next++];
						start = start ?? DateTimeOffset.Now;
						position = new Position { Latitude = row[1], Longitude = row[2], Speed = row[3], Timestamp = start.Value.AddSeconds(row[0]) };
					}
					PositionChanged?.Invoke(this, new PositionEventArgs(position));
					try
					{
						await Task.Delay(CrossGeolocator.ReplayInterval, token);
					}
					catch (TaskCanceledException)
					{
						return;
					}
				}
			});
		}
	}
}
