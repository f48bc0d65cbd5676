/*
 * Carries the banner index that BannerManager has just moved to, for OnBannerChanged handlers.
 */
using System;

namespace JaldaVex.Services
{
    public class BannerEventArgs : EventArgs
    {
        public int CurrentPosition;

        public BannerEventArgs(int current)
        {
             CurrentPosition= current;
        }

    }
}
