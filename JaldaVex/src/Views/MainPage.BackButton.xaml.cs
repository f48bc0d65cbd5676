/*
 * Declares part of MainPage's private state, including a Facebook client reference, sign-in and
 * expand flags, and counters, and overrides the hardware back button so presses are swallowed.
 */
using Plugin.FacebookClient;
using Plugin.FacebookClient.Abstractions;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace JaldaVex.Views
{
    public partial class MainPage : ContentPage
    {
        #region Variables

        IFacebookClient _facebookClient;
        private bool _hasUserSelectedCustomSignIn = false;

        private bool ExpandArrowCLicked = false;

        private int Count;
        private string PointsNoFormat;

        /// <summary>
        /// Starts at 1 rather than 0.
        /// </summary>
        private int positionCounter = 1;

        #endregion
        #region Events

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page stays open instead of being
            // popped.
            return true;
        }
        #endregion
    }
}
