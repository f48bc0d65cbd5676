/*
 * Bindable gallery item holding a displayable ImageSource and the original bytes, and each setter
 * raises PropertyChanged. The constructor gives every instance a fresh ImageId Guid, so items stay
 * distinct even when their images are identical.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace JaldaVex.Models
{
    class ImageGallery : INotifyPropertyChanged
    {
        public ImageGallery()
        {
            ImageId = Guid.NewGuid();
        }

        private ImageSource source;

        public ImageSource Source
        {
            get { return source; }
            set { source = value; OnPropertyChanged("Source"); }
        }

        private byte[] orgImage;

        public byte[] OrgImage
        {
            get { return orgImage; }
            set { orgImage = value; OnPropertyChanged("OrgImage"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public Guid ImageId { get; set; }
    }
}
