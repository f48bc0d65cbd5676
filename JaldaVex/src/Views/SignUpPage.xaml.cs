/*
 * Sign-up form that checks its own input and then hands a new user to a confirmation popup. Each
 * entry's focus-loss handler checks its field, shows or hides the matching error label and sets
 * one of six shared flags. The birthday picker's selection is copied into the shared date field.
 * The sign-up click reads all of these: it needs a connection, all six flags, a chosen birth date
 * and an age of at least 16 before it builds a UserClient. Because flags change only when an entry
 * loses focus, a field the user never visited stays false.
 */
using JaldaVex.Helpers;
using JaldaVex.Models;
using JaldaVex.Services;
using JaldaVex.Views.popup;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage
    {
        #region Field
        /// <summary>
        /// Each flag starts false and is set true only by its entry's Unfocused handler;
        /// OnSignUpButtonClicked proceeds only when all six are true.
        /// </summary>
        bool checkName;
        bool checkSurname;
        bool checkEmail;
        bool checkNickname;
        bool checkPassword;
        bool checkConfirmPassword;
        /// <summary>
        /// Holds the picker's selection; the constructor sets it to today, which the click handler
        /// reads as "no birth date chosen".
        /// </summary>
        DateTime date = new DateTime();
        #endregion

        #region Constructor
        public SignUpPage()
        {
            try
            {
                InitializeComponent();

                PageHelper.EnsureTopPadding(this);

                // Picker and field both start at today, so today serves as the marker for an
                // unchosen date; picking today itself reads the same way.
                BirthdayPicker.Date = DateTime.Now.Date;
                date = DateTime.Now.Date;

                // Text that is only spaces counts as missing, so the label shows and checkName is
                // cleared.
                nameEntry.Unfocused += (sender, e) => { if (string.IsNullOrEmpty(nameEntry.Text) || string.IsNullOrWhiteSpace(nameEntry.Text)) { nameLabel.IsVisible = true; checkName = false; } else { nameLabel.IsVisible = false; checkName = true; } };
                surnameEntry.Unfocused += (sender, e) => { if (string.IsNullOrEmpty(surnameEntry.Text) || string.IsNullOrWhiteSpace(surnameEntry.Text)) { surnameLabel.IsVisible = true; checkSurname = false; } else { surnameLabel.IsVisible = false; checkSurname = true; } };
                // Caps the nickname length as it is typed; see NicknameEntry_TextChanged.
                nicknameEntry.TextChanged += NicknameEntry_TextChanged;
                nicknameEntry.Unfocused += (sender, e) => { if (string.IsNullOrEmpty(nicknameEntry.Text) || string.IsNullOrWhiteSpace(nicknameEntry.Text)) { nicknameLabel.IsVisible = true; checkNickname = false; } else { nicknameLabel.IsVisible = false; checkNickname = true; } };
                // On success the email is trimmed in place, so the value later copied into
                // UserClient is already trimmed.
                emailEntry.Unfocused += (sender, e) => { if (string.IsNullOrEmpty(emailEntry.Text) || string.IsNullOrWhiteSpace(emailEntry.Text)) { emailLabel.IsVisible = true; checkEmail = false; } else { emailEntry.Text = emailEntry.Text.Trim(); emailLabel.IsVisible = false; checkEmail = true; } };

                passwordEntry.Unfocused += (sender, e) =>
                {
                    if (string.IsNullOrEmpty(passwordEntry.Text) || string.IsNullOrWhiteSpace(passwordEntry.Text)) { passwordLabel.IsVisible = true; checkPassword = false; }
                    else
                    {
                        // Reassigning Text stores the trimmed password, so the later comparison
                        // and the UserClient value use it without surrounding spaces.
                        passwordEntry.Text = passwordEntry.Text.Trim();
                        // checkPassword is cleared before scoring so a password that was strong
                        // earlier but weakened on a later edit no longer counts; the confirmation
                        // counts only while it still matches.
                        passwordLabel.IsVisible = false; checkPassword = false; checkConfirmPassword = passwordEntry.Text.Equals(confirmPasswordEntry.Text);
                    
                        // Only Strong and VeryStrong set checkPassword; Blank and every other
                        // score show a message and leave it false. Strong also reveals the
                        // confirmation frame.
                        switch(PasswordAdvisor.CheckMinStrength(passwordEntry.Text))
                        {
                            case PasswordAdvisor.PasswordScore.Blank:
                                passwordLabel.IsVisible = true;
                                passwordLabel.Text = "La password non può essere vuota";
                                passwordLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                break;
                            case PasswordAdvisor.PasswordScore.Strong:
                                passwordLabel.IsVisible = false;
                                passwordLabel.Text = string.Empty;
                                confirmPassFrm.IsVisible = true; checkPassword = true;
                                break;
                            case PasswordAdvisor.PasswordScore.VeryStrong:
                                passwordLabel.IsVisible = false;
                                passwordLabel.Text = string.Empty;
                                checkPassword = true;
                                break;
                            default:
                                passwordLabel.IsVisible = true;
                                passwordLabel.Text = "La password deve essere di almeno 6 caratteri, con un numero ed una lettera";
                                passwordLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                break;
                        }
                    }
                   
                };

                confirmPasswordEntry.Unfocused += (sender, e) =>
                {
                    // Empty or blank confirmation text changes nothing, so checkConfirmPassword
                    // keeps whatever value it had.
                    if (!string.IsNullOrEmpty(confirmPasswordEntry.Text) && !string.IsNullOrWhiteSpace(confirmPasswordEntry.Text))
                    {
                        confirmPasswordEntry.Text = confirmPasswordEntry.Text.Trim();

                        confirmPasswordLabel.IsVisible = false;
                        checkConfirmPassword = false;

                        // Confirmation is checked when this entry loses focus, and again when the
                        // password entry does.
                        if (passwordEntry.Text != null && passwordEntry.Text.Equals(confirmPasswordEntry.Text))
                        { confirmPasswordLabel.IsVisible = false; checkConfirmPassword = true; confirmPasswordLabel.Text = string.Empty; }
                        else
                        { confirmPasswordLabel.IsVisible = true; checkConfirmPassword = false; confirmPasswordLabel.Text = "Le due password non coincidono"; }
                    }
                };
            }
            catch (Exception) { }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Any edit that would make the nickname longer than 10 characters is undone whole. For
        /// example, pasting 12 characters into an empty entry leaves it empty. The reset fires
        /// TextChanged again with the old text, which is within the limit, so it stops there.
        /// </summary>
        private void NicknameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Length > 10)
                nicknameEntry.Text = e.OldTextValue;
        }

        /// <summary>
        /// Runs the final checks in order: connection, field flags, birth date, then age. Only when
        /// all pass does it open the confirmation popup.
        /// </summary>
        private async void OnSignUpButtonClicked(object sender, EventArgs e)
        {          
            // Clears messages from any earlier attempt so only this attempt's errors show.
            messageLabel.Text = ""; 
            messageLabel.IsVisible = false;
            BirthLabelObl.Text = string.Empty;
            BirthLabelObl.IsVisible = false;
           
            // When the connectivity plugin is unsupported on the platform, the page proceeds as if
            // online.
            if (!CrossConnectivity.IsSupported || CrossConnectivity.Current.IsConnected)
            {
                // Both buttons stay disabled while the checks and popup push run. They are
                // re-enabled in the finally block or in the else branch below.
                signUpBtn.IsEnabled = false;
                cancelSignUp.IsEnabled = false;

                // If any flag is false the else branch runs instead. The finally block is not
                // reached there, so that branch re-enables the buttons itself.
                if (checkName && checkSurname && checkNickname && checkEmail && checkPassword && checkConfirmPassword)
                {
                    try { 
                        // Still equal to today means the picker was never moved to another date.
                        if (date == DateTime.Now.Date)
                        {
                            BirthLabelObl.Text = "Devi inserire la data di nascita" + Environment.NewLine + "per poterti iscrivere";
                            BirthLabelObl.IsVisible = true;
                            return;
                        }

                        // Under 16 until the 16th birthday.
                        if (date > DateTime.Today.AddYears(-16))
                        {
                            // Because the comparison is strict, a birth date exactly 16 years
                            // before today passes.
                            BirthLabelObl.Text = "Devi avere più di 16 anni" + Environment.NewLine + "per poterti iscrivere";
                            BirthLabelObl.IsVisible = true;
                            return;
                        }
                        // Name, surname and nickname are trimmed here. Gender is the first
                        // character of the picked item's text, or empty if nothing is picked.
                        // FacebookId, Profession and UserProfileId are fixed values.
                        UserClient user = new UserClient
                        {
                            Name = nameEntry.Text.Trim(),
                            LastName = surnameEntry.Text.Trim(),
                            Nickname = nicknameEntry.Text.Trim(),
                            Email = emailEntry.Text,
                            FacebookId = "0",
                            Gender = GenderPicker?.SelectedItem != null ? GenderPicker.SelectedItem.ToString().Substring(0, 1) : string.Empty, 
                            Profession = "N/A",
                            BirthDate = date,
                            UserProfileId = 3,
                            Password = passwordEntry.Text
                        };
                        // The popup receives the built user. The return below still runs the
                        // finally block, so the buttons are enabled again once the push completes.
                        await Navigation.PushPopupAsync(new ConfirmSignUpPopup(user));
                        return;
                    }
                    catch (Exception ex) 
                    {
                        // Failures are only written to the debug output; the user sees no message,
                        // and finally still re-enables the buttons.
                        Debug.WriteLine(ex.ToString());                        
                    }
                    finally
                    {
                        cancelSignUp.IsEnabled = true;
                        signUpBtn.IsEnabled = true;
                    }
                }
                else { messageLabel.Text = "Non hai indicato tutte le informazioni richieste."; messageLabel.IsVisible = true; cancelSignUp.IsEnabled = true; signUpBtn.IsEnabled = true; }
            }

            else { messageLabel.Text = "Connessione internet assente!"; messageLabel.IsVisible = true; }
        }

        /// <summary>
        /// Keeps the shared date field in step with the picker for the click handler's checks.
        /// </summary>
        private void OnDateselectedChanged(object sender, DateChangedEventArgs e)
        {
            date = BirthdayPicker.Date;
        }

        /// <summary>
        /// Closes this page by popping the top page off the modal navigation stack.
        /// </summary>
        private async void OnBackClicked(object sendere, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
        #endregion
    }
}
