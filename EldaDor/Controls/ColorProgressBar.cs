using Xamarin.Forms;

namespace EldaDor.Controls
{
    /// <summary>
    /// A progress bar whose bar colour is set from XAML; the platform renderer draws it.
    /// </summary>
    public class ColorProgressBar : ProgressBar
    {
        public static readonly BindableProperty BarColorProperty =
            BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(ColorProgressBar), Color.Default);

        public Color BarColor
        {
            get => (Color)GetValue(BarColorProperty);
            set => SetValue(BarColorProperty, value);
        }
    }
}
