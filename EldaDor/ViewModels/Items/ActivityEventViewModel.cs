/*
 * Turns one accelerometer reading into display text: a local timestamp, each axis formatted to two
 * decimals in g, and a main orientation. The axis with the largest magnitude is picked out by
 * giving it the blue resource colour while the other axes keep the normal text colour. Resources
 * come from Application.Current, so an application instance with those keys must exist before
 * construction.
 */
using DataModel;
using DataModel.Extension;
using System;
using System.Linq;
using Xamarin.Forms;
using Lang = Language.Strings;

namespace EldaDor.ViewModels.Items
{
    public class ActivityEventViewModel
    {
        public ActivityEventViewModel(DateTime timestamp, double x, double y, double z)
        {
            Timestamp = timestamp.ToLocalTimeCurrentCultureString();

            // Computed once so that all three colour choices compare against the same result.
            var maxAxis = MaxAxis(x, y, z);

            X = $"{x:0.00} g";
            TextColorX = maxAxis == Maximum.AxisX
               ? (Color)Application.Current.Resources["CommonBlueColor"]
               : (Color)Application.Current.Resources["CommonTextColor"];
            Y = $"{y:0.00} g";
            TextColorY = maxAxis == Maximum.AxisY
               ? (Color)Application.Current.Resources["CommonBlueColor"]
               : (Color)Application.Current.Resources["CommonTextColor"];
            Z = $"{z:0.00} g";
            TextColorZ = maxAxis == Maximum.AxisZ
               ? (Color)Application.Current.Resources["CommonBlueColor"]
               : (Color)Application.Current.Resources["CommonTextColor"];

            MainOrientation = SensorOrientation.GetMain(x, y, z);
        }

        private enum Maximum
        { Unknown, AxisX, AxisY, AxisZ }

        /// <summary>
        /// Returns Unknown when x≈y and y≈z, so no axis is highlighted. Otherwise it returns the
        /// axis with the largest absolute value. For x=0.10, y=-1.02, z=0.05 the magnitudes are
        /// 0.10, 1.02, 0.05, the index is 1 and the result is AxisY.
        /// </summary>
        private static Maximum MaxAxis(double x, double y, double z)
        {
            if (Math.Abs(x - y) < 0.009 &&
                Math.Abs(y - z) < 0.009)
            {
                return Maximum.Unknown;
            }

            var values = new[] { Math.Abs(x), Math.Abs(y), Math.Abs(z) };
            // IndexOf returns the first match, so on equal magnitudes X wins over Y and Y wins
            // over Z.
            var maxIndex = values.ToList().IndexOf(values.Max());

            return maxIndex switch
            {
                0 => Maximum.AxisX,
                1 => Maximum.AxisY,
                2 => Maximum.AxisZ,
                _ => Maximum.Unknown,
            };
        }

        public string Timestamp { get; }
        public string X { get; }
        public Color TextColorX { get; }
        public string Y { get; }
        public Color TextColorY { get; }
        public string Z { get; }
        public Color TextColorZ { get; }
        public Orientation MainOrientation { get; }
    }
}
