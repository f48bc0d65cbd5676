/*
 * A popup page for changing the user's password. When the new-password field loses focus,
 * PasswordAdvisor rates it, and the confirmation field is enabled only for a Strong score.
 * Pressing the change button checks connectivity, requires both new-password fields to be filled
 * and equal, then sends the old and new password with Session.AUTH_TOKEN to the "ChangePassword"
 * service call. On success a ConfirmChangePassword popup opens; otherwise a message appears in
 * noData. Both buttons stay disabled while a request is in flight.
 */
using System;
using JaldaVex.Helpers;
using JaldaVex.Models;
using JaldaVex.Services;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPopup : PopupPage
    {
        /// <summary>
        /// The confirmation field starts disabled, so the user must first enter a new password that
        /// passes the strength check in EntryNewPass_Unfocused.
        /// </summary>
        public ChangePasswordPopup()
        {
           
            InitializeComponent();
            entryNewPass.Unfocused += EntryNewPass_Unfocused;
            entryCheckNewPass.IsEnabled = false;

        }

        void EntryNewPass_Unfocused(object sender, FocusEventArgs e)
        {
            // The field is locked again and the hint hidden on every unfocus, so editing a Strong
            // password into a weaker one disables confirmation until it is Strong again.
            entryCheckNewPass.IsEnabled = false;
            doubleCheckPsw.IsVisible = false;
            // Blank gets its own message and Strong unlocks confirmation; any other score shows
            // the minimum-rules message.
            switch (PasswordAdvisor.CheckMinStrength(entryNewPass.Text))
            {
                case PasswordAdvisor.PasswordScore.Blank:
                    doubleCheckPsw.Text = "La password non può essere vuota";
                    doubleCheckPsw.IsVisible = true;
                    break;

                case PasswordAdvisor.PasswordScore.Strong:
                    doubleCheckPsw.Text = string.Empty;
                    doubleCheckPsw.IsVisible = false;
                    entryCheckNewPass.IsEnabled = true;
                    break;
                default:
                    doubleCheckPsw.Text = "La password deve essere di almeno 6 caratteri, con un numero ed una lettera";
                    doubleCheckPsw.IsVisible = true;
                    break;

            }

        }
        async void OnCancelPassword(object sender, EventArgs e)
        {
          await Navigation.PopPopupAsync(true);
        }
    
        /// <summary>
        /// Validates input, calls the service and shows the outcome; the finally block restores the
        /// buttons on every path, including mismatch, offline and exceptions.
        /// </summary>
        async void OnChangePasswordClicked(object sender, EventArgs e)
        {
            indicator.IsRunning = true;
            // Disabling both buttons stops a second request or closing the popup while the awaited
            // call is running.
            ChangePswBtn.IsEnabled = false;
            BackBtn.IsEnabled = false;
            noData.IsVisible = false;
            checkPsw.Text = string.Empty;
            doubleCheckPsw.Text = string.Empty;
            checkPsw.IsVisible = false;
            doubleCheckPsw.IsVisible = false;

            try
            {
                noData.Text = ""; noData.IsVisible = false;

                // If the connectivity plugin is not supported on the platform, the device is
                // treated as online and the request is attempted.
                if (!CrossConnectivity.IsSupported || CrossConnectivity.Current.IsConnected)
                {
                    ParamsChangePws ParamPassword = new ParamsChangePws { OldPassword = entryOldPass.Text, NewPassword = entryNewPass.Text };

                    // Both new-password fields must be non-null and non-empty; otherwise no
                    // request is sent.
                    if ((entryCheckNewPass.Text != null && entryNewPass.Text != null &&  !entryCheckNewPass.Text.Equals(string.Empty) ) && ! entryNewPass.Text.Equals(string.Empty))
                    {
                        // The check is an exact, case-sensitive comparison, so a mismatch shows
                        // the hint and never calls the service.
                        if (!entryCheckNewPass.Text.Equals(entryNewPass.Text)){

                            doubleCheckPsw.Text = "Le password indicate non coincidono";
                            doubleCheckPsw.IsVisible = true;
                        }               
                        else
                        {
                            // result.Status decides success; on failure the server's
                            // MessageForUser is shown, or a generic fallback text when it is null
                            // or empty.
                            var result = await ServiceClient.SendData(Session.AUTH_TOKEN, "ChangePassword", ParamPassword);

                            if (result.Status)
                            {
                                indicator.IsRunning = false;
                                noData.IsVisible = false;
                                checkPsw.Text = string.Empty;
                                checkPsw.IsVisible = false;
                                doubleCheckPsw.IsVisible = false;
                                doubleCheckPsw.Text = string.Empty;

                                // The confirmation popup is pushed on top of this one, which stays
                                // open beneath it.
                                await Navigation.PushPopupAsync(new ConfirmChangePassword(), true);
                            }
                            else
                            {
                                indicator.IsRunning = false;

                                if (!string.IsNullOrEmpty(result.MessageForUser))
                                    noData.Text = result.MessageForUser;
                                else
                                    noData.Text = "Errore imprevisto";

                                noData.IsVisible = true;
                                checkPsw.IsVisible = true;
                            }


                        }
                    }
                    else
                    {
                        noData.IsVisible = true;
                    }
                }
                else
                {
                    noData.Text = "Connessione Internet assente";
                    noData.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged; no message is shown, and the popup stays open with
                // the buttons re-enabled by the finally block.
                indicator.IsRunning = false;
                Logger.INSTANCE.Log("Cambio Password non riuscito", ex, "JaldaVex.Views.popup.ChangePasswordPopup", "OnChangePasswordClicked");
            }
            finally
            {
                indicator.IsRunning = false;
                ChangePswBtn.IsEnabled = true;
                BackBtn.IsEnabled = true;
            }
           
        }
}
}
