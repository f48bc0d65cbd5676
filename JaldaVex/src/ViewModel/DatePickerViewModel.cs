/*
 * Builds today's date as three picker items (month abbreviation, day and year) in the constructor.
 * It exposes them as StartDate, which raises PropertyChanged when replaced so a bound view picks
 * up the new collection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace JaldaVex.ViewModel
{
    internal class DatePickerViewModel : INotifyPropertyChanged
    {
        ObservableCollection<object> _startdate;

        public ObservableCollection<object> StartDate
        {
            get { return _startdate; }
            set
            {
                _startdate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        public DatePickerViewModel()
        {
            ObservableCollection<object> startdate = new ObservableCollection<object>();

            // Up to the first three letters of the month name in the current culture.
            string month = DateTimeFormatInfo.CurrentInfo.GetMonthName(DateTime.Now.Date.Month);
            startdate.Add(month.Substring(0, Math.Min(3, month.Length)));

            // Single-digit days get a leading zero so the day always has two characters: the 5th
            // becomes "05", the 12th stays "12".
            if (DateTime.Now.Date.Day < 10)
            {
                startdate.Add("0" + DateTime.Now.Date.Day);
            }
            else
            {
                startdate.Add(DateTime.Now.Date.Day.ToString());
            }

            startdate.Add(DateTime.Now.Date.Year.ToString());

            StartDate = startdate;
        }

        void RaisePropertyChanged(string name)
        {
            // The event is raised only when a handler is attached; with none, setting StartDate
            // just stores the value.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

}
