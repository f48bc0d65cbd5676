/*
 * Collects a brand, a model, a choice from five fixed options and an optional note, then opens a
 * SupportRequestPopup with them. The send handler first hides three warning labels, then either
 * pushes that popup or shows the label of each missing input.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddModelPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AddModelPopup()
        {
            InitializeComponent();

            var list = new List<string>();
            list.Add("Benzina");
            list.Add("Diesel");
            list.Add("GPL/Metano");
            list.Add("Ibrido");
            list.Add("Elettrico");

            // SelectedItem stays null until the user picks an entry, which is what the send
            // handler tests.
            versionPicker.ItemsSource = list;
        }

        private async void SendToSupportClicked(object sender, System.EventArgs e)
        {
            // Hidden first so warnings from an earlier failed attempt vanish once their input is
            // filled.
            brandLbl.IsVisible = false;
            modelLbl.IsVisible = false;
            versionLbl.IsVisible = false;

            // Whitespace-only text passes these checks; the note is never checked and may be null.
            if (!string.IsNullOrEmpty(brandEntry.Text) && !string.IsNullOrEmpty(modelEntry.Text) && versionPicker.SelectedItem != null)
                await Navigation.PushPopupAsync(new SupportRequestPopup(brandEntry.Text, modelEntry.Text, versionPicker.SelectedItem.ToString(), noteEntry.Text));
            else
            {
                if (string.IsNullOrEmpty(brandEntry.Text))
                    brandLbl.IsVisible = true;

                if (string.IsNullOrEmpty(modelEntry.Text))
                    modelLbl.IsVisible = true;

                if (versionPicker.SelectedItem == null)
                    versionLbl.IsVisible = true;
            }
        }

        async void OnBackClicked(object o, System.EventArgs e)
        {
            // Pops the topmost popup on the navigation stack.
            await Navigation.PopPopupAsync();
        }
    }
}
