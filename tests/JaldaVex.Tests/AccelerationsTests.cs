using System;
using System.Collections.Generic;
using System.Globalization;
using JaldaVex.Models;
using JaldaVex.Models.Internal;
using JaldaVex.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JaldaVex.Tests
{
    // The trip upload (job 46) sends the band counts that Accelerations.Evaluate computes.
    public class AccelerationsTests
    {
        static void Parameters()
        {
            CultureInfo.CurrentCulture = new CultureInfo("it-IT");
            var values = new Dictionary<string, string>
            {
                ["Acceleration_Dev_StdA"] = "0,5", ["Acceleration_Dev_StdB"] = "1", ["Acceleration_Dev_StdC"] = "2",
                ["Acceleration_Max_Normale"] = "1,5", ["Acceleration_Max_Sportivo"] = "3", ["Acceleration_Max_Pericolo"] = "4,5",
            };
            Session.ApplicationParameters = new Dictionary<string, ParametersClient>();
            foreach (var v in values)
                Session.ApplicationParameters[v.Key] = new ParametersClient { Key = v.Key, Value = v.Value };
        }

        // One sample a second, as a trip records them.
        static Accelerations Samples(params double[] values)
        {
            var list = new Accelerations();
            var at = new DateTime(2026, 1, 1);
            foreach (var v in values)
                list.Add(new Acceleration { TimeStamp = at.AddSeconds(list.Count), Value = v, Type = v >= 0 ? "ACC" : "DEC" });
            return list;
        }

        [Theory]
        // smooth values: lowest deviation band, gentle peak -> A, fuel A
        [InlineData(new[] { 0.2, 0.3, 0.1 }, 0, 0)]
        // deviation between StdA and StdB, peak over Normale -> B, fuel B
        [InlineData(new[] { 0.5, 2.0, 1.0 }, 1, 1)]
        // deviation over StdC and a dangerous peak -> D, fuel C counted twice
        [InlineData(new[] { -5.0, 1.0, 0.0 }, 3, 2)]
        public void EvaluateCountsOneTripInItsBands(double[] values, int accBand, int fuelBand)
        {
            Parameters();
            var list = Samples(values);
            list.Evaluate();
            var expectedAcc = new double[4];
            expectedAcc[accBand] = 1;
            var expectedFuel = new double[3];
            expectedFuel[fuelBand] = fuelBand == 2 ? 2 : 1;
            Assert.Equal(expectedAcc, list.AccelerationResult);
            Assert.Equal(expectedFuel, list.FuelResult);
        }
    }
}
