/*
 * Turns a stream of location updates into driving trips and uploads each trip's statistics. Fixes
 * arrive through MessagingCenter in positionChanged, which converts the speed to km/h, sums
 * distance and derives accelerations while Working. It also feeds fast enough fixes to
 * Session.Registration.Speeds, whose completion event leads to Register and whose no-driving event
 * ends the trip. The state moves among Idle, Working, Paused and Stopped, driven by Start, Stop,
 * movement detection, time limits from Session.ApplicationParameters and pedometer steps. Most
 * methods share Session state and log their own exceptions instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator.Abstractions;
using Plugin.Geolocator;
using JaldaVex.Models;
using Plugin.LocalNotifications;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Plugin.Battery;
using Plugin.Battery.Abstractions;
using JaldaVex.Models.Internal;
using Plugin.Sensors;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace JaldaVex.Services
{
    public class Tracker
    {
        /// <summary>
        /// Counts consecutive updates that arrive while HasEnoughCharge is false. Stop runs only
        /// when the count is 0, so a low-charge streak stops tracking once; any update with enough
        /// charge resets the count.
        /// </summary>
        private int countCharge = 0;
        /// <summary>
        /// Allows the low-battery notification at most once. It is cleared after either
        /// notification is shown and re-armed by Stop.
        /// </summary>
        private bool showBatteryWarning = true;
        /// <summary>
        /// Latest converted fix; noDrivingActions passes it to Speeds.Evaluate as the final point
        /// of a trip.
        /// </summary>
        private SpeedRecord currentPosition = null;
        private IDeviceInfo DeviceInfo = null;

        /// <summary>
        /// Previous fix, the start point for distance and acceleration; the first fix only
        /// initializes it.
        /// </summary>
        private SpeedRecord lastKnownPosition = null;
        /// <summary>
        /// Kilometres summed between consecutive fixes in any state. Register resets it only after
        /// a passenger trip or a successful upload.
        /// </summary>
        private double totalEstimatedKm = 0;
        /// <summary>
        /// Wall-clock time of the last update handled, refreshed on low charge as well.
        /// </summary>
        private DateTime lastKnownPositionTimeStamp = DateTime.Now;

        /// <summary>
        /// Set by Start. While it is true, the first two consecutive fixes with non-zero speed
        /// switch the state to Working, and then it is cleared.
        /// </summary>
        private bool firstStart = true;
        /// <summary>
        /// Keys of successful uploads, built from DriveInSession plus kilometres, so that Register
        /// does not send the same trip twice.
        /// </summary>
        private List<string> recordsSent = new List<string>();

        /// <summary>
        /// totalAccelerations receives every acceleration that accelerations does but is not
        /// cleared in this class; accelerations is cleared after each trip.
        /// </summary>
        private Accelerations totalAccelerations = new Accelerations();
        private Accelerations accelerations = new Accelerations();

        private TrackerState currentState;
        /// <summary>
        /// Start of the current Working period, used by the maximum-driving-time check in
        /// positionChanged.
        /// </summary>
        private DateTime firstInMovementTimeStamp;

        private int accMinValueList = 0;
        private double accMinValue = 0;
        private double accMinTotalSeconds = 0;

        /// <summary>
        /// Raised for every fix above the minimum speed, whatever the state.
        /// </summary>
        public event WorkingStateTrackerHandler OnWorking;
        public delegate void SendingStateHandler(object sender, TrackerEventArgs e);
        /// <summary>
        /// Raised by noDrivingActions only when it is asked to notify.
        /// </summary>
        public event WorkingStateTrackerHandler OnStop;

        /// <summary>
        /// Carries each computed acceleration and whether it exceeded Acceleration_Limit_Danger.
        /// </summary>
        public event SendingStateHandler OnChangedState;

        public delegate void WorkingStateTrackerHandler(object sender, EventArgs e);

        public TrackerState CurrentState
        {
            get
            {
                return this.currentState;
            }
        }

        public DateTime LastKnownPositionTimeStamp
        {
            get
            {
                return this.lastKnownPositionTimeStamp;
            }
        }

        public DateTime FirstInMovementTimeStamp
        {
            get
            {
                return this.firstInMovementTimeStamp;
            }
        }
        /// <summary>
        /// Set when a long Working period is forced into Paused; the Paused-to-Working check
        /// measures from this time.
        /// </summary>
        DateTime firstInRestTimeStamp;

        public DateTime FirstInRestTimeStamp
        {
            get
            {
                return this.firstInRestTimeStamp;
            }
        }

        /// <summary>
        /// Starts Idle, hooks the Speeds events and location updates, then starts the pedometer
        /// check, which runs asynchronously and is not awaited.
        /// </summary>
        public Tracker()
        {
            try
            {
                this.currentState = TrackerState.Idle;

                if (Plugin.DeviceInfo.CrossDeviceInfo.IsSupported)
                {
                    this.DeviceInfo = Plugin.DeviceInfo.CrossDeviceInfo.Current;
                }

                Session.Registration.Speeds.OnRegistrationCompleted +=
                    new Speeds.RegistrationHandler(Speeds_OnRegistrationCompleted);

                Session.Registration.Speeds.OnNoDrivingRegistration +=
                    new Speeds.NoDrivingRegistrationHandler(Speeds_OnNoDrivingRegistration);

                // Every MESSAGING_CENTER_LOCATION_UPDATE message carrying a SpeedRecord reaches
                // positionChanged.
                Xamarin.Forms.MessagingCenter.Subscribe<object, SpeedRecord>(this, "MESSAGING_CENTER_LOCATION_UPDATE", positionChanged);

                CheckPermission();
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.Log("Tracker", exc, "JaldaVex.Services.Tracker", "Constructor");
            }
        }

        /// <summary>
        /// A burst of pedometer steps ends the trip through noDrivingActions(true). Nothing is
        /// subscribed when permissions are unsupported or the sensor is unavailable.
        /// </summary>
        private async void CheckPermission()
        {
            try
            {
                if (CrossPermissions.IsSupported)
                {
                    var permission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Sensors);
                    // The pedometer is subscribed only when the sensor permission is granted.
                    if (permission == PermissionStatus.Granted && CrossSensors.Pedometer.IsAvailable)
                    {
                        CrossSensors.Pedometer.WhenReadingTaken().Subscribe(x =>
                        {
                            // The first reading only opens the time window.
                            if (isFirstDateStep)
                            {
                                lastDateStep = DateTime.Now;
                                isFirstDateStep = false;
                            }

                            DateTime currentDateStep = DateTime.Now;

                            // No step is counted while ApplicationParameters is empty.
                            if (Session.ApplicationParameters.Count != 0)
                            {
                                // A step counts only while Working and within Pedometer_TimeStep
                                // seconds of lastDateStep, which does not move per step, so all
                                // Pedometer_CountStep steps must fall inside one window. For
                                // example, with 10 seconds and 20 steps, a 20th reading within 10
                                // s ends the trip, while a reading at 11 s resets the count and
                                // opens a new window.
                                if (currentDateStep.Subtract(lastDateStep).TotalSeconds <= Convert.ToInt32(Session.ApplicationParameters["Pedometer_TimeStep"].Value) && Session.Tracker.CurrentState == TrackerState.Working)
                                {
                                    countStep++;
                                    if (countStep >= Convert.ToInt32(Session.ApplicationParameters["Pedometer_CountStep"].Value))
                                    {
                                        this.noDrivingActions(true);
                                        countStep = 0;
                                        lastDateStep = DateTime.Now;
                                    }
                                }
                                else
                                {
                                    // A reading outside the window, or one taken while not
                                    // Working, discards the partial count.
                                    countStep = 0;
                                    lastDateStep = DateTime.Now;
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("CheckPermission", ex, "JaldaVex.Services.Tracker", "CheckPermission");
                return;
            }

        }

        /// <summary>
        /// Marks the tracker Stopped and re-arms the battery warning. Unlike noDrivingActions, it
        /// neither evaluates nor resets the trip in progress.
        /// </summary>
        public void Stop()
        {
            try
            {
                showBatteryWarning = true;
                currentState = TrackerState.Stopped;
                Xamarin.Forms.MessagingCenter.Send<object>(this, "MESSAGING_CENTER_LOCATION_STOP_REGISTRATION");
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.Log("Stop", exc, "JaldaVex.Services.Tracker", "Stop");
            }
        }

        /// <summary>
        /// Asks the location service to begin: full registration for a driver, soft registration
        /// for a passenger, and no message for any other DriverMode.
        /// </summary>
        public void Start()
        {
            try
            {
                // Re-arms movement detection in positionChanged.
                firstStart = true;
                if (Session.DriverMode == DrivingMode.Driver)
                {
                    Xamarin.Forms.MessagingCenter.Send<object>(this, "MESSAGING_CENTER_LOCATION_START_REGISTRATION");
                }
                if (Session.DriverMode == DrivingMode.Passenger)
                {
                    Xamarin.Forms.MessagingCenter.Send<object>(this, "MESSAGING_CENTER_LOCATION_SOFT_REGISTRATION");
                }

                // Manual mode enters Working at once. Auto mode waits for positionChanged to see
                // two consecutive moving fixes. The state check keeps the start time of a trip
                // already running.
                if (Session.UserSetting.Mode == ModeType.Manual && currentState != TrackerState.Working)
                {
                    this.firstInMovementTimeStamp = DateTime.Now;
                    this.currentState = TrackerState.Working;
                }
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.Log("Start", exc, "JaldaVex.Services.Tracker", "Start");
            }
        }

        /// <summary>
        /// In Auto mode it also starts tracking. If any parameter read or conversion throws, the
        /// exception is logged and Start is not reached.
        /// </summary>
        public void Initialize()
        {

            try
            {
                // These three values are read here but none of them is used.
                this.accMinValueList = Convert.ToInt32(Session.ApplicationParameters["DataCollection_Acc_MinListValues"].Value);
                this.accMinValue = Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_MinValue"].Value);
                this.accMinTotalSeconds = Convert.ToDouble(Session.ApplicationParameters["DataCollection_Acc_SecondsRange"].Value);

                if (Session.UserSetting.Mode == ModeType.Auto)
                {
                    Start();
                }
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.Log("Initialize", exc, "JaldaVex.Services.Tracker", "Initialize");
            }
        }

        /// <summary>
        /// Raised by Speeds for a registration judged not to be driving; ends the trip and fires
        /// OnStop.
        /// </summary>
        private void Speeds_OnNoDrivingRegistration(object sender, EventArgs e)
        {
            this.noDrivingActions(true);
        }

        /// <summary>
        /// Closes the current trip: the last fix is evaluated as final, the state goes to Idle and
        /// the registration is reset. Auto mode then switches location to soft registration, while
        /// Manual mode stops it.
        /// </summary>
        private void noDrivingActions(bool notifyChangeStatus)
        {
            try
            {
                // Skipped before any fix has arrived.
                if (currentPosition != null)
                {
                    Session.Registration.Speeds.Evaluate(this.currentPosition, true);
                }

                currentState = TrackerState.Idle;
                Session.Registration.Reset();
                if (notifyChangeStatus && OnStop != null) OnStop(this, new EventArgs());

                if (Session.UserSetting.Mode == ModeType.Auto)
                {
                    Xamarin.Forms.MessagingCenter.Send<object>(this, "MESSAGING_CENTER_LOCATION_SOFT_REGISTRATION");
                }
                else
                {
                    Xamarin.Forms.MessagingCenter.Send<object>(this, "MESSAGING_CENTER_LOCATION_STOP_REGISTRATION");
                }
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.Log("No Driving", exc, "JaldaVex.Services.Tracker", "noDrivingActions");
            }
        }

        /// <summary>
        /// Forwards to Register on Session.Tracker, which need not be this instance.
        /// </summary>
        private void Speeds_OnRegistrationCompleted(object sender, RegistrationEventArgs e)
        {
            Session.Tracker.Register(e);
        }

        /// <summary>
        /// Pedometer window state shared with the reading callback: the window start, the steps
        /// counted in it, and whether the window has been opened.
        /// </summary>
        DateTime lastDateStep;
        int countStep = 0;
        bool isFirstDateStep = true;

        /// <summary>
        /// Distance in kilometres between two fixes using the Geolocator helper. An exception is
        /// logged and yields 0, so the fix adds nothing to totalEstimatedKm.
        /// </summary>
        private static double calculateDistance(SpeedRecord start, SpeedRecord end)
        {
            try
            {
                return Plugin.Geolocator.Abstractions.GeolocatorUtils.CalculateDistance(
                   start.Latitude,
                   start.Longitude,
                   end.Latitude,
                   end.Longitude,
                   Plugin.Geolocator.Abstractions.GeolocatorUtils.DistanceUnits.Kilometers);
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.Log("calculateDistance", exc, "JaldaVex.Services.Tracker", "calculateDistance");

                return 0;
            }
        }

        /// <summary>
        /// Handles each location update. It first gives the battery warning; then, only while the
        /// charge suffices, it runs movement detection, distance, acceleration, registration and
        /// the time limits. With too little charge it stops tracking instead.
        /// </summary>
        private async void positionChanged(object sender, SpeedRecord position)
        {
            try
            {
                // Warns when the charge is within 8 points of the user's level during a Working
                // trip. For example, with LevelBattery 20, a charge of 28 gives 20 <= 20. If the
                // user wants charging and the phone is already charging, nothing is shown and the
                // flag stays set.
                if (CrossBattery.Current.RemainingChargePercent - 8 <= Session.UserSetting.LevelBattery && showBatteryWarning)
                {
                    if (Session.UserSetting.Charging && CrossBattery.Current.Status != BatteryStatus.Charging && Session.Tracker.CurrentState == TrackerState.Working)
                    {
                        CrossLocalNotifications.Current.Show("JALDAVEX", "Collega il tuo smartphone all'alimentatore per proseguire la registrazione senza interruzioni", 0);
                        showBatteryWarning = false;
                    }
                    else if (!Session.UserSetting.Charging && Session.Tracker.CurrentState == TrackerState.Working)
                    {
                        CrossLocalNotifications.Current.Show("JALDAVEX", "A breve terminerà la registrazione, come richiesto dalle tue impostazioni di risparmio energetico", 0);
                        showBatteryWarning = false;
                    }
                }

                if (Session.UserSetting.HasEnoughCharge())
                {

                    countCharge = 0;

                    if (position != null)
                    {
                        // Converts m/s to km/h in place, so the same record carries km/h
                        // everywhere afterwards, including inside Registration.Speeds.
                        position.Speed = position.Speed * 3.6;

                        currentPosition = position;

                        if (lastKnownPosition != null && position != null)
                        {
                            // Auto start: after Start, two consecutive fixes with non-zero speed
                            // open a Working period and stamp its start time.
                            if (position.Speed !=0 && lastKnownPosition.Speed != 0 && firstStart == true)
                            {
                                this.firstInMovementTimeStamp = DateTime.Now;
                                this.currentState = TrackerState.Working;
                                firstStart = false;
                            }

                            // Distance is summed for every pair of fixes, whether or not the state
                            // is Working.
                            var estimatedKm = calculateDistance(lastKnownPosition, position);

                            totalEstimatedKm += estimatedKm;

                            double elapsed = position.TimeStamp.Subtract(lastKnownPosition.TimeStamp).TotalSeconds;

                            // Only fixes 0.5 to 30 seconds apart, both moving, taken while Working
                            // as the driver, yield an acceleration. Other gaps still replace
                            // lastKnownPosition.
                            if (((elapsed > 0.5) && (elapsed < 30)) 
                                && position.Speed != 0 && lastKnownPosition.Speed != 0 
                                && currentState == TrackerState.Working 
                                && Session.DriverMode == DrivingMode.Driver)
                            {
                                // Example: 36 km/h and then 54 km/h, 5 s apart, gives deltaSpeed
                                // 18 / 3.6 = 5 m/s and acceleration 1 m/s². Value becomes about
                                // 0.102, the type is ACC, and DeltaSpeed is stored back as 18
                                // km/h.
                                double deltaSpeed = (position.Speed - lastKnownPosition.Speed) / 3.6;
                                double acceleration = deltaSpeed / elapsed;

                                string type = position.Speed > lastKnownPosition.Speed ? "ACC" : "DEC";

                                // Equal speeds override the DEC chosen above.
                                if (position.Speed == lastKnownPosition.Speed)
                                    type = "CONST";

                                Acceleration acc = new Acceleration();
                                acc.PreviuosSpeed = lastKnownPosition.Speed;
                                acc.ActualSpeed = position.Speed;
                                acc.DeltaSpeed = deltaSpeed * 3.6;
                                acc.Elapsed = elapsed;
                                acc.Value = acceleration / 9.81; //Acc in G nel JSON in uscita
                                acc.Type = type;
                                acc.TimeStamp = position.TimeStamp;

                                SendingStateHandler changedEvent = OnChangedState;
                                
                                // The signed value is compared, and the event's flag is true only
                                // when it is larger than the limit.
                                if (acc.Value > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Limit_Danger"].Value))
                                {
                                    if (changedEvent != null) OnChangedState(this, new TrackerEventArgs(acc, true));
                                }
                                else
                                {
                                    if (changedEvent != null) OnChangedState(this, new TrackerEventArgs(acc, false));
                                }

                                // accelerations feeds the next upload in Register.
                                accelerations.Add(acc);
                                totalAccelerations.Add(acc);

                                // When enabled, it logs one pipe-separated line per accepted
                                // acceleration: the previous speed and time, the current speed and
                                // time, elapsed seconds, the delta in m/s, m/s² and the type.
                                if (Convert.ToBoolean(Session.ApplicationParameters["DataCollection_EnableAccelerationLogDetail"].Value))
                                {
                                    Logger.INSTANCE.LogInfo("", String.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}", lastKnownPosition.Speed, lastKnownPosition.TimeStamp.ToString("dd/MM/yyyy HH:mm:ss"), position.Speed, position.TimeStamp.ToString("dd/MM/yyyy HH:mm:ss"), elapsed, deltaSpeed, acceleration, type), "Accelerations", "");
                                }

                            }

                            lastKnownPosition = position;
                            lastKnownPositionTimeStamp = DateTime.Now;
                        }
                        else
                        {
                            // First fix: there is nothing to compare with yet.
                            lastKnownPosition = position;
                            lastKnownPositionTimeStamp = DateTime.Now;
                        }

                        // Only fixes faster than DataCollection_Speed_MinValue, in km/h after
                        // conversion, reach the registration and the time limits.
                        if (position.Speed > Convert.ToInt32(Session.ApplicationParameters["DataCollection_Speed_MinValue"].Value))
                        {
                            // An empty Speeds list marks a new registration. The auth token is
                            // refreshed first: a non-empty returned token replaces
                            // Session.AUTH_TOKEN, and a failed refresh keeps the old one. The
                            // registration is then cleared and its Start stamped.
                            if (Session.Registration.Speeds.Count == 0)
                            {
                                WSResult resultRefreshToken = await ServiceClient.RefreshToken("YOUR_CLIENT_KEY", "RefreshAuthToken", Session.AUTH_TOKEN);

                                if (resultRefreshToken.Status)
                                {
                                    if (!string.IsNullOrEmpty(Convert.ToString(resultRefreshToken.Object)))
                                    {
                                        Session.AUTH_TOKEN = Convert.ToString(resultRefreshToken.Object);
                                    }
                                }


                                Session.Registration.Clear();
                                Session.Registration.Start = DateTime.Now;
                            }

                            // Points are stored only while Working, yet OnWorking below still
                            // fires in Idle or Paused.
                            if (currentState == TrackerState.Working)
                            {
                                Session.Registration.Speeds.Add(position);
                            }

                            WorkingStateTrackerHandler wsHandler = OnWorking;
                            if (wsHandler != null) OnWorking(this, new EventArgs());

                            // After more than DataCollection_FirstInMovementTimeStamp minutes of
                            // Working, the trip is closed without OnStop. The state is then set to
                            // Paused, overriding the Idle set by noDrivingActions. For example,
                            // with 120, the first fast fix after 120 minutes triggers this.
                            if (currentState == TrackerState.Working && DateTime.Now.Subtract(firstInMovementTimeStamp).TotalMinutes > Convert.ToInt32(Session.ApplicationParameters["DataCollection_FirstInMovementTimeStamp"].Value))
                            {
                                this.firstInRestTimeStamp = DateTime.Now;
                                this.noDrivingActions(false);
                                currentState = TrackerState.Paused;
                            }

                            // After more than DataCollection_FirstInRestTimeStamp minutes Paused,
                            // the next fast fix resumes Working with a new start time and restarts
                            // full location registration.
                            if (currentState == TrackerState.Paused && DateTime.Now.Subtract(firstInRestTimeStamp).TotalMinutes > Convert.ToInt32(Session.ApplicationParameters["DataCollection_FirstInRestTimeStamp"].Value))
                            {
                                firstInMovementTimeStamp = DateTime.Now;
                                currentState = TrackerState.Working;
                                Xamarin.Forms.MessagingCenter.Send<object>(this, "MESSAGING_CENTER_LOCATION_START_REGISTRATION");
                            }
                        }

                        // Every converted fix, of any speed, goes to Evaluate as non-final.
                        Session.Registration.Speeds.Evaluate(position, false);

                    }
                }
                else
                {
                    // On low charge the timestamp is still refreshed, and Stop runs only on the
                    // first update of the streak.
                    lastKnownPositionTimeStamp = DateTime.Now;
                    if (countCharge == 0)
                    {
                        this.Stop();
                    }
                    countCharge++;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Invio statistiche fallito", ex, "JaldaVex.Services.Tracker", "PositionChanged");
            }

        }

        /// <summary>
        /// Passenger trips are discarded and the counters reset. Driver trips become a
        /// DataCollectionClient uploaded once per key. Counters reset only after a successful
        /// upload, so when there is no connection or the send fails, distance and accelerations
        /// keep accumulating into the next attempt.
        /// </summary>
        public async void Register(RegistrationEventArgs e)
        {
            try
            {
                if (Session.DriverMode == DrivingMode.Passenger)
                {
                    Session.Registration.Start = DateTime.Now;

                    totalEstimatedKm = 0;

                    accelerations.Clear();
                    Session.Registration.Clear();
                }
                else
                {
                    Session.Registration.End = DateTime.Now;

                    // The cast truncates to whole seconds; for example, 754.9 s becomes 754.
                    int drivingSeconds = (int)(Session.Registration.End - Session.Registration.Start).TotalSeconds;

                    // Runs before the initializer reads AccelerationResult, FuelResult and the
                    // maxima from the same object.
                    accelerations.Evaluate();

                    DataCollectionClient dcc = new DataCollectionClient()
                    {
                        DriveInSession = Session.Registration.DrivingSession,
                        TimeStamp = DateTime.Now,
                        NumRegSpeed = e.StringValue.Length,
                        DrivingTime = drivingSeconds,
                        UrbanDrivingTime = e.UrbanDrivingCount,
                        ExtraurbanDrivingTime = e.ExtraurbanDrivingCount,
                        VehicleUserId = Session.CurrentUserCar.Id,
                        VehicleUser = Session.CurrentUserCar,
                        Speeds = e.StringValue,
                        Accs = accelerations.AccelerationResult,
                        Fuels = accelerations.FuelResult,
                        EsimatedKM = totalEstimatedKm,
                        MaxAccValue = accelerations.MaxAccValue,
                        MaxDecValue = accelerations.MaxDecValue
                    };

                    string recordKey = dcc.DriveInSession + "_" + dcc.EsimatedKM.ToString();

                    // Returns without sending when this session-and-distance key was already
                    // uploaded.
                    if (recordsSent.Contains(recordKey))
                        return;

                    // Sends when connectivity cannot be checked or the device is connected;
                    // otherwise nothing is sent or reset.
                    if (!Plugin.Connectivity.CrossConnectivity.IsSupported || Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                    {
                        ParamsIn parametri = new ParamsIn()
                        {
                            EntityName = "DataCollectionClient",
                            EntityJson = dcc
                        };

                        WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "DataCollectionRegister", parametri);

                        if (result.Status)
                        {
                            // The key is recorded only on success, so a failed send can be retried
                            // with the same key.
                            recordsSent.Add(recordKey);

                            Session.Registration.Start = DateTime.Now;

                            totalEstimatedKm = 0;

                            accelerations.Clear();
                            Session.Registration.Clear();

                            return;
                        }
                        else { return; }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Invio statistiche fallito", ex, "JaldaVex.Services.Tracker", "Register");
            }
        }
    }
}
