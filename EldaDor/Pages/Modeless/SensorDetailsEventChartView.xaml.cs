/*
 * Code-behind for a Xamarin.Forms content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsEventChartView : ContentView
    {
        public SensorDetailsEventChartView()
        {
            // Builds the XAML-declared content, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
