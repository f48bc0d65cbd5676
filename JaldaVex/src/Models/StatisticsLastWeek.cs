/*
 * Loads the last-week statistics for the current vehicle through ServiceClient.GetData into one
 * shared instance. Callers take Instance, subscribe to the completed and failed events and await
 * Evaluate, then read IsAvaliable, DataPoints and AggregationLevel. The attempt counter, the
 * vehicle check and Clear work as in StatisticsCustom. The difference is that the request carries
 * only the vehicle id and the result goes to DataPoints.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JaldaVex.Services;
using Newtonsoft.Json;

namespace JaldaVex.Models
{
    /// <summary>
    /// Statistiche ultima settimana
    /// </summary>
    public class StatisticsLastWeek
    {
        /// <summary>
        /// Attempts made, counted before each call. Evaluate's guard stops at maxCall unless the
        /// vehicle has changed from one already loaded.
        /// </summary>
        private int currentCall;
        private const int maxCall = 5;

        /// <summary>
        /// No data available text standard
        /// </summary>
        public const string NO_DATA_AVAILABLE_TEXT = "Dati non disponibili";

        public delegate void StatisticsLastWeekHandler(object sender, EventArgs e);
        public event StatisticsLastWeekHandler OnStatisticsCompleted;
        public event StatisticsLastWeekHandler OnStatisticsFailed;

        private static StatisticsLastWeek instance;
        private DataPointClient dataPoints;
        private DataPointClient dataPointsStatistics;
        /// <summary>
        /// Vehicle whose data last loaded with results, 0 before that; Clear does not reset it.
        /// </summary>
        private long lastVehicleUserId = 0;

        private StatisticsLastWeek()
        {
        }

        /// <summary>
        /// Created on the first read and shared afterwards.
        /// </summary>
        public static StatisticsLastWeek Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StatisticsLastWeek();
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
        /// Nulls DataPoints but keeps AggregationLevel and the last vehicle id.
        /// </summary>
        public void Clear()
        {
            this.currentCall = 0;
            this.IsAvaliable = false;
            this.dataPoints = null;
        }

        /// <summary>
        /// Skips when no vehicle or parameters are set, when attempts are spent with the vehicle
        /// unchanged, or when data is already held for it. Example: with IsAvaliable true for
        /// vehicle 7, calling again for 7 returns at once, while for vehicle 9 it fetches.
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

                // Unlike the custom statistics, the request carries only the vehicle id, with no
                // date range.
                ParamsIn StatisticsLists = new ParamsIn { Id = Session.CurrentUserCar.Id };

                //Statistiche
                var resultStatistics = await ServiceClient.GetData(Session.AUTH_TOKEN, "GetStatisticsLastWeek", StatisticsLists, "sParamsIn");
                if (resultStatistics.Object != null && resultStatistics.Status)
                {
                    var statisticsOut = JsonConvert.DeserializeObject<ParamsStatisticsOut>(resultStatistics.Object.ToString());
                    if (statisticsOut.ListTypeStatistics.Count > 0)
                    {
                        // The constant sort key keeps the original order, so this is the last
                        // element of ListStatistics, or null when that list is empty.
                        dataPoints = statisticsOut.ListStatistics.OrderByDescending(list => statisticsOut.ListStatistics.Count()).LastOrDefault();
                        AggregationLevel = dataPoints.Description;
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
                    // A missing Object or a false Status is reported as a failure.
                    this.IsAvaliable = false;
                    this.OnStatisticsFailed?.Invoke(this, new EventArgs());
                }
            }
            catch(Exception exc)
            {
                // Exceptions from the call or from deserialization are reported through
                // OnStatisticsFailed, and the attempt stays counted.
                this.IsAvaliable = false;
                this.OnStatisticsFailed?.Invoke(this, new EventArgs());
            }
        }
    }
}
