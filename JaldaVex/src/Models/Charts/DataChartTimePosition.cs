/*
 * Bindable chart point that pairs a date label, kept as a string, with a numeric position. Each
 * property setter stores the value and then raises PropertyChanged with that property's name, so
 * bound charts redraw.
 */
using System.ComponentModel;

namespace JaldaVex.Models.Charts
{
    public class DataChartTimePosition : INotifyPropertyChanged
    {
        private string date;
        private double position;

        public DataChartTimePosition() {}

        public DataChartTimePosition(string date, double position)
        {
            // Fields are written directly, so construction raises no change notification.
            this.date = date;
            this.position = position;
        }

        public string Date
        {
            get { return date; }
            set { date = value; OnPropertyChanged(nameof(Date)); }
        }
        
        public double Position
        {
            get { return position; }
            set { position = value; OnPropertyChanged(nameof(Position)); }
        }

        // Create the OnPropertyChanged method to raise the event
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
