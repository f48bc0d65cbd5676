/*
 * Bindable chart point that pairs a date label, kept as a string, with a numeric score. Each
 * property setter stores the value and then raises PropertyChanged with that property's name, so
 * bound charts redraw.
 */
using System.ComponentModel;

namespace JaldaVex.Models.Charts
{
    public class DataChartTimeScore : INotifyPropertyChanged
    {
        private string date;
        private double score;

        public DataChartTimeScore() {}

        public DataChartTimeScore(string date, double score)
        {
            // Fields are written directly, so construction raises no change notification.
            this.date = date;
            this.score = score;
        }

        public string Date
        {
            get { return date; }
            set { date = value; OnPropertyChanged(nameof(Date)); }
        }
        
        public double Score
        {
            get { return score; }
            set { score = value; OnPropertyChanged(nameof(Score)); }
        }

        // Create the OnPropertyChanged method to raise the event
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
