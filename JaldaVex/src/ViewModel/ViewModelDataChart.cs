/*
 * Turns the statistics held by StatisticsCustom into chart rows of date and score, or date and
 * position, kept in one shared instance. Instance builds the lists on first use and fills them
 * once. Each read of TimePositionStatisticsList or TimeScoreStatisticsList clears and refills its
 * list from the current statistics, so the same List object comes back every time with fresh
 * contents. Failures while filling are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using JaldaVex.Models;
using JaldaVex.Models.Charts;
using JaldaVex.Services;
namespace JaldaVex.ViewModel
{
    public class ViewModelDataChart
    {
        private List<DataChartTimePosition> timePositionList;
        private List<DataChartTimeScore> timeScoreList;

        private List<DataChartTimePosition> timePositionStatisticsList;
        private List<DataChartTimeScore> timeScoreStatisticsList;

        private static ViewModelDataChart instance;

        private ViewModelDataChart()
        {
        }

        public static ViewModelDataChart Instance
        {
            get
            {
                // The lists are created before the generate calls because each generator returns
                // without filling anything when its list is null.
                if (instance == null)
                {
                    instance = new ViewModelDataChart();

                    instance.timePositionList = new List<DataChartTimePosition>();
                    instance.timeScoreList = new List<DataChartTimeScore>();

                    instance.timePositionStatisticsList = new List<DataChartTimePosition>();
                    instance.timeScoreStatisticsList = new List<DataChartTimeScore>();

                    instance.generateTimePositionStatisticsChart();
                    instance.generateTimeScoreStatisticsChart();
                }
                return instance;
            }

        }

        /// <summary>
        /// Callers holding an earlier reference see its contents replaced on each read, since the
        /// list is cleared in place rather than swapped.
        /// </summary>
        public List<DataChartTimePosition> TimePositionStatisticsList
        {
            get
            {
                generateTimePositionStatisticsChart();
                return timePositionStatisticsList;
            }
        }

        public List<DataChartTimeScore> TimeScoreStatisticsList
        {
            get
            {
                generateTimeScoreStatisticsChart();
                return timeScoreStatisticsList;
            }
        }

        private void generateTimeScoreStatisticsChart()
        {
            if (timeScoreStatisticsList != null)
            {
                timeScoreStatisticsList.Clear();
            }
            else
            {
                return;
            }


            try
            {
                if (StatisticsCustom.Instance.IsAvaliable)
                {
                    // If DataPointsStatistics or X is null, the comparison with null is false, so
                    // the loop runs zero times and the list stays empty.
                    for (var i = 0; i < StatisticsCustom.Instance.DataPointsStatistics?.X?.Count; i++)
                    {
                        // Score is rounded to a whole number, with midpoint values going to the
                        // even neighbour: 2.5 gives 2 and 3.5 gives 4. A missing Score array gives
                        // 0 for every row.
                        timeScoreStatisticsList.Add(new DataChartTimeScore
                        {
                            Date = StatisticsCustom.Instance.DataPointsStatistics?.X?[i].ToString(),
                            Score = (StatisticsCustom.Instance.DataPointsStatistics != null && StatisticsCustom.Instance.DataPointsStatistics.Score != null) ? Math.Round(StatisticsCustom.Instance.DataPointsStatistics.Score[i]) : 0
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached, for example, when Score has fewer entries than X; the list then keeps
                // only the rows added before the failing index.
                Logger.INSTANCE.Log("Grafici non popolati", ex, "JaldaVex.ViewModel.ViewModelDataChart", "GenerateTimeScoreStatisticsChart");
            }
        }

        private void generateTimePositionStatisticsChart()
        {
            if (timePositionStatisticsList != null)
            {
                timePositionStatisticsList.Clear();
            }
            else
            {
                return;
            }

            try
            {
                if (StatisticsCustom.Instance.IsAvaliable)
                {
                    for (var i = 0; i < StatisticsCustom.Instance.DataPointsStatistics?.X?.Count; i++)
                    {
                        // Position is copied without rounding, or is 0 when the Position array is
                        // missing.
                        timePositionStatisticsList.Add(new DataChartTimePosition
                        {
                            Date = StatisticsCustom.Instance.DataPointsStatistics?.X?[i].ToString(),
                            Position = (StatisticsCustom.Instance.DataPointsStatistics != null && StatisticsCustom.Instance.DataPointsStatistics.Position != null) ? StatisticsCustom.Instance.DataPointsStatistics.Position[i] : 0
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Grafici non popolati", ex, "JaldaVex.ViewModel.ViewModelDataChart", "GenerateTimePositionStatisticsChart");
            }

        }
    }
}
