/*
 * Scores a list of acceleration entries against thresholds read from
 * Session.ApplicationParameters. Acceleration is one entry whose Value and Type feed the scoring,
 * and Accelerations is the list itself, filled by the caller through the List methods. Evaluate
 * computes the mean, the largest absolute Value and the sample standard deviation, then picks one
 * deviation band and one peak band and sets private counters. AccelerationResult, FuelResult,
 * MaxAccValue and MaxDecValue only report what the last Evaluate left, so they must be read after
 * it; before any Evaluate they read as zeros.
 */
using System;
using System.Collections.Generic;
using JaldaVex.Services;
using System.Linq;

namespace JaldaVex.Models.Internal
{
	public class Acceleration
	{
		public Acceleration()
		{
		}

		public DateTime TimeStamp { get; set; }

        public double PreviuosSpeed { get; set; }

        public double ActualSpeed { get; set; }

        public double DeltaSpeed { get; set; }
	
		public double Elapsed { get; set; }
	
		/// <summary>
		/// Evaluate reads only this and Type; the speed, time and elapsed properties play no part
		/// in the scoring.
		/// </summary>
		public double Value {get; set;}

		/// <summary>
		/// Evaluate compares this with == against exactly "ACC" and "DEC", so case and spacing must
		/// match. Other values still count toward the overall statistics but toward neither
		/// maximum.
		/// </summary>
		public string Type { get; set; }
	}

	public class Accelerations : List<Acceleration>
	{
        /// <summary>
        /// Peak-band counters, from the lowest band (accA) to the band above
        /// Acceleration_Max_Pericolo (accD); each Evaluate resets them to 0.
        /// </summary>
        int accA { get; set; }
        int accB { get; set; }
        int accC { get; set; }
        int accD { get; set; }

        /// <summary>
        /// Deviation-band counters: fuelA is below StdA, fuelB is in [StdA, StdB) and fuelC is from
        /// StdB up, where the StdC band adds 2 instead of 1.
        /// </summary>
        int fuelA { get; set; }
        int fuelB { get; set; }
        int fuelC { get; set; }

        double maxAccValue { get; set; }
        double maxDecValue { get; set; }

        /// <summary>
        /// The result getters fill and return this same array on every read, so an array a caller
        /// kept changes on its next read after another Evaluate.
        /// </summary>
        double[] accelerationResults = new double[4];
        double[] fuelResults = new double[3];

		public Accelerations()
		{
			accelerationResults = new double[4];
		}

		/// <summary>
		/// Needs at least one entry, because Max throws on an empty list. Counters are reset before
		/// banding, so after a call the peak counters and the deviation counters each hold at most
		/// one non-zero entry. Example: Values 2 and 4 give average 3, maxAcc 4 and deviation
		/// sqrt((1 + 1) / 1) ≈ 1.41.
		/// </summary>
		public void Evaluate()
		{
            double average = this.Sum(x => x.Value / this.Count);

            // Largest magnitude regardless of sign, so a strong negative entry can set the peak
            // band.
            double maxAcc = this.Max(x => Math.Abs(x.Value));

            // Sample standard deviation (divides by Count - 1) over the whole list; a single sample
            // has a deviation of 0.
            double standardDeviation = this.Count > 1 ? Math.Sqrt(this.Sum(s => ((s.Value - average) * (s.Value - average))) / (this.Count - 1)) : 0;

            var posAcc = this.Where(x =>  x.Type == "ACC");
            var posDec = this.Where(x => x.Type == "DEC");

            // Ends as the largest Value among "ACC" entries, or 0 when there are none.
            this.maxAccValue = 0;
            if (posAcc != null && posAcc.Count() > 0)
                this.maxAccValue = posAcc.OrderByDescending(item => item.Value).FirstOrDefault().Value;

            // Ends as the smallest Value among "DEC" entries, or 0 when there are none.
            this.maxDecValue = 0;
            if (posDec != null && posDec.Count() > 0)
                this.maxDecValue = posDec.OrderBy(item => item.Value).FirstOrDefault().Value;

            accA = 0;
            accB = 0;
            accC = 0;
            accD = 0;
            fuelA = 0;
            fuelB = 0;
            fuelC = 0;
            
            // Rounding to two decimals happens before the band checks, so 0.456 compares as 0.46,
            // and a value just below a threshold can round onto it.
            standardDeviation = Math.Round(standardDeviation, 2);

            // Bands run from the highest deviation down: StdC and above, then [StdB, StdC), then
            // [StdA, StdB), then below StdA.
            if (standardDeviation >= Convert.ToDouble(Session.ApplicationParameters["Acceleration_Dev_StdC"].Value))
            {

                // Thresholds are checked from highest down with a strict >, so a maxAcc equal to a
                // threshold falls to the band below; the same ladder repeats in every deviation
                // band.
                if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Pericolo"].Value))
                {
                    //Pericoloso
                    accD++;
                    // The top deviation band weighs 2 in fuelC, against 1 from the band just below
                    // it.
                    fuelC += 2;
                }
                else if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Sportivo"].Value))
                {
                    //Sportivo
                    accC++;
                    fuelC += 2;
                }
                else if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Normale"].Value))
                {
                    //Normale
                    accB++;
                    fuelC += 2;
                }
                else
                {
                    //Dolce
                    accA++;
                    fuelC += 2;
                }
            }
            else if (standardDeviation >= Convert.ToDouble(Session.ApplicationParameters["Acceleration_Dev_StdB"].Value) && standardDeviation < Convert.ToDouble(Session.ApplicationParameters["Acceleration_Dev_StdC"].Value))
            {
                if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Pericolo"].Value))
                {
                    //Pericoloso
                    accD++;
                    fuelC++;
                }
                else if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Sportivo"].Value))
                {
                    //Sportivo
                    accC++;
                    fuelC++;
                }
                else if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Normale"].Value))
                {
                    //Normale
                    accB++;
                    fuelC++;
                }
                else
                {
                    //Dolce
                    accA++;
                    fuelC++;
                }
            }
            else if (standardDeviation >= Convert.ToDouble(Session.ApplicationParameters["Acceleration_Dev_StdA"].Value) && standardDeviation < Convert.ToDouble(Session.ApplicationParameters["Acceleration_Dev_StdB"].Value))
            {
                // Reached for a rounded deviation in [StdA, StdB). With StdA 0.3 and StdB 0.6, a
                // deviation of 0.45 gets here, and one peak counter plus fuelB each go up by 1.
                if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Pericolo"].Value))
                {
                    //Pericoloso
                    accD++;
                    fuelB++;
                }
                else if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Sportivo"].Value))
                {
                    //Sportivo
                    accC++;
                    fuelB++;
                }
                else if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Normale"].Value))
                {
                    //Normale
                    accB++;
                    fuelB++;
                }
                else
                {
                    //Dolce
                    accA++;
                    fuelB++;
                }
            }
            else if (standardDeviation < Convert.ToDouble(Session.ApplicationParameters["Acceleration_Dev_StdA"].Value))
            {
                if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Pericolo"].Value))
                {
                    //Pericoloso
                    accD++;
                    fuelA++;
                }
                else if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Sportivo"].Value))
                {
                    //Sportivo
                    accC++;
                    fuelA++;
                }
                else if (maxAcc > Convert.ToDouble(Session.ApplicationParameters["Acceleration_Max_Normale"].Value))
                {
                    //Normale
                    accB++;
                    fuelA++;
                }
                else
                {
                    //Dolce
                    accA++;
                    fuelA++;
                }

            }
        }

		public double[] AccelerationResult
		{
			get {

				accelerationResults[0] = accA;	
				accelerationResults[1] = accB;	
				accelerationResults[2] = accC;	
				accelerationResults[3] = accD;	

				return accelerationResults;
			}
		}

        public double MaxAccValue
        {
            get{
                return maxAccValue;
            }
        }

        public double MaxDecValue
        {
            get {
                return maxDecValue;
            }
        }

		/// <summary>
		/// Returns fuelA, fuelB and fuelC in that order; the entry set by the last Evaluate is 1 or
		/// 2.
		/// </summary>
		public double[] FuelResult
		{
			get
            {

                fuelResults[0] = fuelA;
                fuelResults[1] = fuelB;
                fuelResults[2] = fuelC;
                
                return fuelResults;
			}
		}
	}
}
