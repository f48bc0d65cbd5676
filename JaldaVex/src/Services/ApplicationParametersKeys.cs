/*
 * Names the parameter keys the application looks up, as string constants whose value is exactly
 * the constant's own identifier, so the key text and the name always match. They fall into groups:
 * four numbered ranges, each with A, B and Score entries; data collection frequency and speed
 * settings; banner images and slide time; weekly, monthly and yearly statistics; level items; and
 * a no-driving time limit.
 */
namespace JaldaVex.Services
{
    public class ApplicationParametersKeys
    {

        /// <summary>
        /// The four ranges share one pattern of A, B and Score keys and differ only in the range
        /// number, from 1 to 4.
        /// </summary>
        public const string DataCollection_Acc_Range1_A = "DataCollection_Acc_Range1_A";
        public const string DataCollection_Acc_Range1_B = "DataCollection_Acc_Range1_B";
        public const string DataCollection_Acc_Range1_Score = "DataCollection_Acc_Range1_Score";

        public const string DataCollection_Acc_Range2_A = "DataCollection_Acc_Range2_A";
        public const string DataCollection_Acc_Range2_B = "DataCollection_Acc_Range2_B";
        public const string DataCollection_Acc_Range2_Score = "DataCollection_Acc_Range2_Score";

        public const string DataCollection_Acc_Range3_A = "DataCollection_Acc_Range3_A";
        public const string DataCollection_Acc_Range3_B = "DataCollection_Acc_Range3_B";
        public const string DataCollection_Acc_Range3_Score = "DataCollection_Acc_Range3_Score";

        public const string DataCollection_Acc_Range4_A = "DataCollection_Acc_Range4_A";
        public const string DataCollection_Acc_Range4_B = "DataCollection_Acc_Range4_B";
        public const string DataCollection_Acc_Range4_Score = "DataCollection_Acc_Range4_Score";

        public const string DataCollection_Frequency = "DataCollection_Frequency";
        public const string DataCollection_Speed_MinValue = "DataCollection_Speed_MinValue";
        public const string DataCollecton_Speed_Array_Length = "DataCollecton_Speed_Array_Length";

        public const string Banner_List_Images = "Banner_List_Images";
        public const string Banner_Time_Autoslide = "Banner_Time_Autoslide";

        public const string Statistics_Week = "Statistics_Week";
        public const string Statistics_Month = "Statistics_Month";
        public const string Statistics_Year = "Statistics_Year";

        public const string Level_Items = "Level_Items";

        /// <summary>
        /// Sits apart from the other DataCollection keys but keeps the same rule: its value is its
        /// own name.
        /// </summary>
        public const string DataCollection_NoDriving_Time_Limit = "DataCollection_NoDriving_Time_Limit";


    }
}
