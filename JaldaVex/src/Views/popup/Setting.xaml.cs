/*
 * Shows a popup for the battery and mode settings, which are kept as one JSON string under a
 * single settings key. OnAppearing fills the controls with defaults or with the stored JSON, and
 * the stored JSON also replaces Session.UserSetting. The toggle and slider handlers only update
 * labels and snap the slider. OnSaveBtnClicked copies the controls into Session.UserSetting, sends
 * a start or stop message for location registration, stores the serialized object and closes every
 * popup.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using JaldaVex.Models;
using JaldaVex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Setting : Rg.Plugins.Popup.Pages.PopupPage
    {
        private static ISettings appSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// Returns an empty string when nothing has been saved, and OnAppearing treats that as the
        /// signal to use defaults. Each set overwrites the whole stored JSON.
        /// </summary>
        public static String SettingStorage
        {
            get
            {
                return appSettings.GetValueOrDefault("SETTING", string.Empty);
            }
            set
            {
                appSettings.AddOrUpdateValue("SETTING", value);
            }
        }

        /// <summary>
        /// The slider is snapped to multiples of this value.
        /// </summary>
        private double StepValue = 5;

        public Setting()
        {
            InitializeComponent();

            batteryTitleLbl.Text = Session.ApplicationParameters["Setting_Title_Battery"].Value;
            batteryDescLbl.Text = Session.ApplicationParameters["Setting_Desc_Battery"].Value;
            chargeBatteryLbl.Text = Session.ApplicationParameters["Setting_Charging_Text"].Value;
            modeTitleLbl.Text = Session.ApplicationParameters["Setting_Title_AutoMode"].Value;
            modeDescLbl.Text = Session.ApplicationParameters["Setting_Desc_AutoMode"].Value;

            slider.ValueChanged += Slider_ValueChanged;
            switchMode.Toggled += SwitchMode_Toggled;
            switchCharge.Toggled += SwitchCharge_Toggled;
        }

        private void SwitchCharge_Toggled(object sender, ToggledEventArgs e)
        {
        }

        /// <summary>
        /// Only the labels change here: off shows the manual texts and on shows the auto texts. The
        /// mode itself is written only on save.
        /// </summary>
        private void SwitchMode_Toggled(object sender, ToggledEventArgs e)
        {
            if (!e.Value)
            {
                modeTitleLbl.Text = Session.ApplicationParameters["Setting_Title_ManualMode"].Value;
                modeDescLbl.Text = Session.ApplicationParameters["Setting_Desc_ManualMode"].Value;
            }
            else
            {
                modeTitleLbl.Text = Session.ApplicationParameters["Setting_Title_AutoMode"].Value;
                modeDescLbl.Text = Session.ApplicationParameters["Setting_Desc_AutoMode"].Value;
            }
        }

        /// <summary>
        /// The tutorial is pushed modally before this popup is removed.
        /// </summary>
        async void OnGuideClicked(object o, EventArgs e)
        {
            await Navigation.PushModalAsync(new TutorialPage(true));
            await Navigation.PopPopupAsync();
        }

        async void OnPrivacyClicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PrivacyPopup(false));
        }

        /// <summary>
        /// For example, 33 gives 33/5 = 6.6, which rounds to 7 and becomes 35. Assigning
        /// slider.Value raises this handler again, but 35 snaps to itself, so the loop ends.
        /// Math.Round rounds midpoints to even, so 12.5 gives 2.5, then 2, then 10.
        /// </summary>
        void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            double steps = Math.Round(e.NewValue / StepValue);
            slider.Value = steps * StepValue;
            sliderValue.Text = slider.Value.ToString() + " %";
        }

        async void OnSaveBtnClicked(object sender, EventArgs e)
        {
            try
            {
                // The switch position decides which registration message is broadcast.
                if (switchMode.IsToggled)
                {
                    Session.UserSetting.Mode = ModeType.Auto;
                    MessagingCenter.Send<object>(this, "MESSAGING_CENTER_LOCATION_SOFT_REGISTRATION");
                }
                else
                {
                    Session.UserSetting.Mode = ModeType.Manual;
                    MessagingCenter.Send<object>(this, "MESSAGING_CENTER_LOCATION_STOP_REGISTRATION");
                }

                Session.UserSetting.Charging = switchCharge.IsToggled;
                Session.UserSetting.LevelBattery = slider.Value;
                // This is serialized only after every field is assigned, so storage holds the
                // complete setting.
                SettingStorage = JsonConvert.SerializeObject(Session.UserSetting);
                await Navigation.PopAllPopupAsync();
            }
            catch
            {
                // Any failure shows this toast and leaves the popup open.
                DependencyService.Get<IGetToast>().GetToast("Errore imprevisto, riprova più tardi", "", false);
            }
        }

        async void Close(object o, EventArgs te)
        {
            await Navigation.PopAllPopupAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The defaults are 30 percent with both switches on. Session.UserSetting is left
            // untouched in this branch.
            if (string.IsNullOrEmpty(SettingStorage))
            {
                slider.Value = 30;
                switchMode.IsToggled = true;
                switchCharge.IsToggled = true;
            }
            else
            {
                Session.UserSetting = JsonConvert.DeserializeObject<UserSetting>(SettingStorage);
                // Setting the switch raises SwitchMode_Toggled, which refreshes the mode labels.
                switchMode.IsToggled = Session.UserSetting.Mode == ModeType.Auto ? true : false;
                switchCharge.IsToggled = Session.UserSetting.Charging;
                slider.Value = Session.UserSetting.LevelBattery;
            }

            // This also covers the case where the assignment leaves the slider value unchanged and
            // no change event updates the label.
            sliderValue.Text = slider.Value.ToString() + " %";
        }
    }
}
