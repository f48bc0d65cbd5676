/*
 * Bindable pair of brand and model strings: each setter stores the value and then raises
 * PropertyChanged with the property's name. A bound view therefore refreshes on every assignment,
 * including one that repeats the current value.
 */
using System.ComponentModel;

namespace JaldaVex.Models
{
    public class CarCarouselModel : INotifyPropertyChanged 
    {
        string brand;
        string model;

        public CarCarouselModel()
        { }

        public string Brand
        {
            get { return brand; }
            set
            {
                brand = value;
                OnPropertyChanged("Brand");
            }
        }

        public string Model
        {
            get { return model; }
            set
            {
                model = value;
                OnPropertyChanged("Model");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
}
