/*
 * Holds a battery threshold, a charging flag and a mode, and checks the device battery against
 * them.
 */
using System;

namespace JaldaVex.Models
{
    public class UserSetting
    {
        public UserSetting()
        {

        }

        public double LevelBattery { get; set; }

        public bool Charging { get; set; }

        public ModeType Mode { get; set; }

        /// <summary>
        /// Controlla se lo smartphone presenta una batteria sufficiente per le impostazioni scelte dall'utente
        /// </summary>
        /// <returns></returns>
        public bool HasEnoughCharge()
        {
            if (Plugin.Battery.CrossBattery.IsSupported)
            {
                // && binds tighter than ||, so this is true when the charge is strictly above
                // LevelBattery, or when the device is charging and Charging is set. With
                // LevelBattery 20, a charge of exactly 20 passes only while charging.
                if (Plugin.Battery.CrossBattery.Current.RemainingChargePercent > this.LevelBattery || Plugin.Battery.CrossBattery.Current.Status.Equals(Plugin.Battery.Abstractions.BatteryStatus.Charging) && this.Charging)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Devices where the battery plugin is not supported always pass.
                return true;
            }
        }
    }
}
