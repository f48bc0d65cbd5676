/*
 * Keeps one shared banner list and the index of the banner on show, and advances that index each
 * time the timer-elapsed message arrives through MessagingCenter. Setup must run first: it
 * subscribes to the message, resets the index to 0 and stores the list. Until then, ticks do
 * nothing because the list is null. Listeners of OnBannerChanged receive the new index after every
 * step.
 */
using System;
using System.Collections.Generic;
using JaldaVex.Models;
using Xamarin.Forms;

namespace JaldaVex.Services
{
    public class BannerManager
    {
        private int currentPosition;

        private static BannerManager instance;

        private List<Banner> banners;

        public event BannerHandler OnBannerChanged;

        private BannerManager()
        {
        }

        public int CurrentPosition { get => currentPosition; }

        public static BannerManager Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new BannerManager();
                }
                return instance;
            }
            
        }




        public List<Banner> Banners { get => banners;}

        public void Setup(List<Banner> banners)
        {

            // Unsubscribing first stops a repeated Setup from registering timerElapsed twice,
            // which would make each tick advance two banners.
            MessagingCenter.Unsubscribe<object, object>(this, LocalSettings.MESSAGING_CENTER_TIMER_ELAPSED);
            MessagingCenter.Subscribe<object, object>(this, LocalSettings.MESSAGING_CENTER_TIMER_ELAPSED, timerElapsed);

            currentPosition = 0;
            this.banners = banners;

        }

        private void stopTimer()
        {
            MessagingCenter.Unsubscribe<object, object>(this, LocalSettings.MESSAGING_CENTER_TIMER_ELAPSED);
        }

        /// <summary>
        /// Steps to the next banner and wraps to 0 after the last, e.g. with 3 banners: 0, 1, 2, 0.
        /// OnBannerChanged is raised only while a page listens (pages listen while shown).
        /// </summary>
        private void timerElapsed(object sender, object e)
        {
            if (banners != null)
            {
                // With an empty list Count - 1 is -1, so every tick takes the else branch and
                // reports position 0.
                if (currentPosition < banners.Count - 1)
                {
                    currentPosition++;
                    OnBannerChanged?.Invoke(this, new BannerEventArgs(currentPosition));
                }
                else
                {
                    currentPosition = 0;
                    OnBannerChanged?.Invoke(this, new BannerEventArgs(currentPosition));
                }

            }
        }

    

        public delegate void BannerHandler(object sender, BannerEventArgs e);
    }
}
