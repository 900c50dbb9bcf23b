/*
 * A ContentView holding a running 32×32 activity indicator, vertically centred with 16 units of
 * margin on each side.
 */
using Xamarin.Forms;

namespace EldaDor.Pages
{
    /// <summary>
    /// Shows that a Bluetooth search is running.
    /// </summary>
    public class BleSearchAnimationView : ContentView
    {
        public BleSearchAnimationView()
        {
            Content = new ActivityIndicator
            {
                IsRunning = true,
                WidthRequest = 32d,
                HeightRequest = 32d,
                Margin = new Thickness(16d, 0d),
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
