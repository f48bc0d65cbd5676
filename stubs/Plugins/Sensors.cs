// Stand-in for Acr Plugin.Sensors: accelerometer readings come from the host; no pedometer.
using System;
using System.Collections.Generic;

namespace Plugin.Sensors
{
	public static class CrossSensors
	{
		public static Sensor<MotionReading> Accelerometer { get; } = new Sensor<MotionReading>(true);

		public static Sensor<int> Pedometer { get; } = new Sensor<int>(false);

		// Host hook: one reading, delivered to the subscribers on the caller's thread (a real
		// device delivers sensor readings on the main thread).
		public static void PostAccelerometerReading(double x, double y, double z)
		{
			Accelerometer.Post(new MotionReading(x, y, z));
		}

		// Host hook: the process ends, and with it everyone reading the accelerometer.
		public static void Reset()
		{
			Accelerometer.Clear();
		}
	}

	public struct MotionReading
	{
		public MotionReading(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; }
		public double Y { get; }
		public double Z { get; }
	}

	public class Sensor<T> : IObservable<T>
	{
		readonly List<IObserver<T>> observers = new List<IObserver<T>>();

		internal Sensor(bool available)
		{
			IsAvailable = available;
		}

		public bool IsAvailable { get; }

		public IObservable<T> WhenReadingTaken() => this;

		public IDisposable Subscribe(IObserver<T> observer)
		{
			lock (observers)
				observers.Add(observer);
			return new Subscription(this, observer);
		}

		internal void Clear()
		{
			lock (observers)
				observers.Clear();
		}

		internal void Post(T reading)
		{
			IObserver<T>[] current;
			lock (observers)
				current = observers.ToArray();
			foreach (var observer in current)
				observer.OnNext(reading);
		}

		class Subscription : IDisposable
		{
			readonly Sensor<T> sensor;
			readonly IObserver<T> observer;

			public Subscription(Sensor<T> sensor, IObserver<T> observer)
			{
				this.sensor = sensor;
				this.observer = observer;
			}

			public void Dispose()
			{
				lock (sensor.observers)
					sensor.observers.Remove(observer);
			}
		}
	}

	// What System.Reactive would give: Subscribe with a plain callback.
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new ActionObserver<T>(onNext));
		}

		class ActionObserver<T> : IObserver<T>
		{
			readonly Action<T> onNext;

			public ActionObserver(Action<T> onNext)
			{
				this.onNext = onNext;
			}

			public void OnNext(T value) => onNext(value);
			public void OnError(Exception error) { }
			public void OnCompleted() { }
		}
	}
}
