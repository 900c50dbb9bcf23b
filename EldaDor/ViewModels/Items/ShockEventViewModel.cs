using System;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Items
{
    /// <summary>
    /// A ViewModel for the shock/free fall event records of the environmental data list.
    /// </summary>
    public class ShockEventViewModel : ListItemViewModelBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timestamp">The UTC timestamp.</param>
        /// <param name="x">The x-axis value.</param>
        /// <param name="y">The y-axis value.</param>
        /// <param name="z">The z-axis value.</param>
        /// <param name="accelerationThreshold">The acceleration threshold to mark the x,y or z value.</param>
        public ShockEventViewModel(DateTime timestamp, double x, double y, double z, double accelerationThreshold)
            : base(timestamp)
        {
            // The magnitude is rounded to two decimals first, then to one for display. For x=3,
            // y=4, z=0 it gives 5.0g.
            var vector = Math.Round(Math.Sqrt(x * x + y * y + z * z), 2);
            // Math.Round uses banker's rounding by default, so a midpoint such as 2.25 becomes
            // 2.2.
            VectorSum = $"{Math.Round(vector,1):0.0}g";
            X = $"{Math.Round(x,1):0.0}g";
            // The threshold test uses the unrounded absolute value and is inclusive, so -2.0 with
            // a threshold of 2 is marked red. The vector sum itself is never colored.
            TextColorX = Math.Abs(x) >= accelerationThreshold ? (Color)Application.Current.Resources["CommonSignalRedColor"] : (Color)Application.Current.Resources["CommonTextColor"];
            Y = $"{Math.Round(y,1):0.0}g";
            TextColorY = Math.Abs(y) >= accelerationThreshold ? (Color)Application.Current.Resources["CommonSignalRedColor"] : (Color)Application.Current.Resources["CommonTextColor"];
            Z = $"{Math.Round(z,1):0.0}g";
            TextColorZ = Math.Abs(z) >= accelerationThreshold ? (Color)Application.Current.Resources["CommonSignalRedColor"] : (Color)Application.Current.Resources["CommonTextColor"];
        }

        /// <summary>
        /// Used as a complete string including decimal value and unit.
        /// </summary>
        public string VectorSum { get; }

        /// <summary>
        /// The measured x-axis acceleration value.
        /// </summary>
        public string X { get; }

        /// <summary>
        /// The x-axis text color for Xamarin.Forms.
        /// </summary>
        /// <remarks>
        /// Below the acceleration threshold: CommonTextColor.
        /// At or above the acceleration threshold: CommonSignalRedColor.
        /// </remarks>
        public Color TextColorX { get; }

        /// <summary>
        /// The measured y-axis acceleration value.
        /// </summary>
        public string Y { get; }

        /// <summary>
        /// The y-axis text color for Xamarin.Forms.
        /// </summary>
        /// <remarks>
        /// Below the acceleration threshold: CommonTextColor.
        /// At or above the acceleration threshold: CommonSignalRedColor.
        /// </remarks>
        public Color TextColorY { get; }

        /// <summary>
        /// The measured z-axis acceleration value.
        /// </summary>
        public string Z { get; }

        /// <summary>
        /// The z-axis text color for Xamarin.Forms.
        /// </summary>
        /// <remarks>
        /// Below the acceleration threshold: CommonTextColor.
        /// At or above the acceleration threshold: CommonSignalRedColor.
        /// </remarks>
        public Color TextColorZ { get; }
    }
}
