/*
 * A compiled-XAML content view that binds its markup to App.SensorDetailsVm.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsSummaryStatusView : ContentView
	{
		public SensorDetailsSummaryStatusView()
		{
			InitializeComponent();
            // App.SensorDetailsVm is read once here, so if it is later reassigned this view is not
            // rebound.
            BindingContext = App.SensorDetailsVm;
        }
	}
}
