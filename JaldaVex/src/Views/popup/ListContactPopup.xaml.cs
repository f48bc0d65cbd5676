/*
 * Popup page that shows one contact list, filled from whichever constructor argument is given, and
 * closes itself through the popup navigation stack when its back button is clicked.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using JaldaVex.Resources;
using JaldaVex.Models;
using System.Collections.Generic;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListContactPopup : PopupPage
    {
        public ListContactPopup(List<ConnectedUserClient> contactsU1, List<ConnectedUserClient> contactsU2)
        {
            InitializeComponent();

            // The first list takes priority: when both are non-null only contactListUser1 is
            // shown, and when both are null neither list is made visible here.
            if(contactsU1!=null)
            {
                this.contactListUser1.ItemsSource = contactsU1;
                this.contactListUser1.IsVisible = true;
            }
            else if (contactsU2 != null)
            {
                this.contactListUser2.ItemsSource = contactsU2;
                this.contactListUser2.IsVisible = true;
            }
        }

        async void OnBackBtnClicked(object o, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
