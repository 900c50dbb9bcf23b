/*
 * Reads two named colors from the current application's resources when an instance is built, so
 * both keys must exist by then.
 */
using EldaDor.Interfaces;
using Xamarin.Forms;

namespace EldaDor
{
    class ColorResources : IColorResources<Color>
    {
        public Color CommonBlueColor { get; } = 
            (Color)Application.Current.Resources["CommonBlueColor"];

        public Color CommonLightGrayColor { get; } = 
            (Color)Application.Current.Resources["CommonLightGrayColor"];
    }
}
