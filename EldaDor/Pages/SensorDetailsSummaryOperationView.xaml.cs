/*
 * Loads the compiled XAML layout and binds this view to the app's sensor details view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SensorDetailsSummaryOperationView : ContentView
    {
		public SensorDetailsSummaryOperationView()
		{
			InitializeComponent();

			// Bindings declared in the XAML resolve against this object.
			BindingContext = App.SensorDetailsVm;
        }
    }
}
