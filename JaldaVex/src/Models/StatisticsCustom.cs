/*
 * Fetches one statistics series for the current vehicle through ServiceClient.GetData and keeps it
 * on a single shared instance. Callers take Instance, subscribe to OnStatisticsCompleted and
 * OnStatisticsFailed, then await Evaluate; afterwards IsAvaliable and DataPointsStatistics show
 * what arrived. Evaluate reads the vehicle, the parameters and the token from Session and counts
 * each attempt in currentCall. Clear resets that count and the availability flag so a new load can
 * start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JaldaVex.Services;
using Newtonsoft.Json;

namespace JaldaVex.Models
{
    /// <summary>
    /// Statistiche personalizzate scelte dall'utente
    /// </summary>
    public class StatisticsCustom
    {
        /// <summary>
        /// Attempts made, incremented before each service call whether the call succeeds or not.
        /// Evaluate's guard and MaxCallReached both compare it with maxCall.
        /// </summary>
        private int currentCall;
        private const int maxCall = 5;

        /// <summary>
        /// No data available text standard
        /// </summary>
        public const string NO_DATA_AVAILABLE_TEXT = "Dati non disponibili";

        public delegate void StatisticsCustomHandler(object sender, EventArgs e);
        public event StatisticsCustomHandler OnStatisticsCompleted;
        public event StatisticsCustomHandler OnStatisticsFailed;

        private static StatisticsCustom instance;
        private DataPointClient dataPoints;
        private DataPointClient dataPointsStatistics;
        /// <summary>
        /// Id of the vehicle whose data last loaded with results; it is 0 until then, and Clear
        /// keeps it.
        /// </summary>
        private long lastVehicleUserId = 0;

        private StatisticsCustom()
        {
        }

        /// <summary>
        /// Created on the first read and then shared by every caller.
        /// </summary>
        public static StatisticsCustom Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StatisticsCustom();
                    instance.currentCall = 0;
                }
                return instance;
            }
        }

        /// <summary>
        /// Numero massimo di chiamate al servizio è stata raggiunta ?
        /// </summary>
        public bool MaxCallReached
        {
            // The guard in Evaluate stops at maxCall, so this stays true once the budget is spent.
            get { return currentCall == maxCall; }
        }

        /// <summary>
        /// Dati generali
        /// </summary>
        public DataPointClient DataPoints
        {
            get { return dataPoints; }
        }

        /// <summary>
        /// Dati statistiche
        /// </summary>
        public DataPointClient DataPointsStatistics
        {
            get { return dataPointsStatistics; }
        }

        /// <summary>
        /// Aggregation Level description for statistics
        /// </summary>
        public string AggregationLevel
        { get; set; }

        /// <summary>
        /// Dati sono disponibili ?
        /// </summary>
        public bool IsAvaliable
        {
            get;
            set;
        }

        /// <summary>
        /// Leaves lastVehicleUserId and dataPointsStatistics as they are.
        /// </summary>
        public void Clear()
        {
            this.currentCall = 0;
            this.IsAvaliable = false;
            this.dataPoints = null;
        }

        /// <summary>
        /// Proceeds only if attempts remain or the vehicle differs from one already loaded. It does
        /// not proceed when data is already held for this vehicle, or when IsAvaliable is set while
        /// no vehicle was ever loaded. Example: after a load for vehicle 7, switching to vehicle 9
        /// passes even with all 5 attempts used.
        /// </summary>
        public async Task Evaluate()
        {
            if (Session.CurrentUserCar == null || Session.ApplicationParameters == null)
                return;

            if (!(currentCall < maxCall || (lastVehicleUserId != Session.CurrentUserCar.Id && lastVehicleUserId != 0)) ||
                (this.IsAvaliable && (lastVehicleUserId == Session.CurrentUserCar.Id || lastVehicleUserId == 0)))
                return;

            try
            {
                currentCall++;

                Dictionary<string, string> filterStatistics = new Dictionary<string, string>();

                // Negates the parameter to look back that many days, and uses 60 days when it is
                // empty. With "30" the range runs from 30 days ago to yesterday, both formatted as
                // yyyyMMdd.
                var daysBack = Session.ApplicationParameters["Statistics_Start_Date_From"].Value != string.Empty ? Convert.ToInt32(Session.ApplicationParameters["Statistics_Start_Date_From"].Value) * -1 : -60;

                filterStatistics.Add("VehicleUserId", Session.CurrentUserCar.Id.ToString());
                filterStatistics.Add("dateFrom", DateTime.Today.AddDays(daysBack).ToString("yyyyMMdd"));
                filterStatistics.Add("dateTo", DateTime.Today.AddDays(-1).ToString("yyyyMMdd"));

                string filterstatisticsString = Session.OnStringHashtable(filterStatistics);

                ParamsIn paramsIn = new ParamsIn { strFilters = filterstatisticsString };

                //Statistiche
                var resultStatistics = await ServiceClient.GetData(Session.AUTH_TOKEN, "GetStatistics",paramsIn,"sParamsIn");
                if (resultStatistics.Object != null && resultStatistics.Status)
                {
                    this.IsAvaliable = false;

                    var statisticsOut = JsonConvert.DeserializeObject<ParamsStatisticsOut>(resultStatistics.Object.ToString());
                    if (statisticsOut.ListTypeStatistics.Count > 0)
                    {
                        //Carico grafico confronto statistiche
                        dataPointsStatistics = statisticsOut.ListStatistics.OrderByDescending(list => statisticsOut.ListStatistics.Count()).LastOrDefault();
                        this.IsAvaliable = true;
                        lastVehicleUserId = Session.CurrentUserCar.Id;
                        this.OnStatisticsCompleted?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        // An empty result completes with no data available, so listeners get a signal.
                        this.IsAvaliable = false;
                        this.OnStatisticsCompleted?.Invoke(this, new EventArgs());
                    }
                }
                else
                {
                    // A missing Object or a false Status counts as a failure, not as an empty
                    // result.
                    this.IsAvaliable = false;
                    this.OnStatisticsFailed?.Invoke(this, new EventArgs());
                }
            }
            catch(Exception exc)
            {
                // Any exception, including one from deserialization, ends here, and the attempt
                // still counts against maxCall.
                this.IsAvaliable = false;
                this.OnStatisticsFailed?.Invoke(this, new EventArgs());
            }
        }
    }
}
