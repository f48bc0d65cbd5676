/*
 * Carries an Acceleration and a dangerous flag as read-only event data, both fixed once in the
 * constructor.
 */
using System;
using JaldaVex.Models.Internal;

namespace JaldaVex.Services
{
    public class TrackerEventArgs : EventArgs
    {
        public TrackerEventArgs(Acceleration acceleration, Boolean isDangerous) {
            this.Acceleration = acceleration;
            this.IsDangerous = isDangerous;
        }

        public Acceleration Acceleration { get; }
        public Boolean IsDangerous { get; }
    }
}
