// Stands in for Xamarin.Essentials.Vibration: the phone is told that it vibrates.
using System;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        /// <summary>The phone's vibrator; by default a line on the console.</summary>
        public static Action Vibrating { get; set; } = () => Console.WriteLine("[vibrate]");

        public static void Vibrate()
        {
            if (Vibrating == null)
                throw new FeatureNotSupportedException("This phone has no vibrator.");
            Vibrating();
        }
    }
}
