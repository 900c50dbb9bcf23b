/*
 * Xamarin.Forms page whose content comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Modeless
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SensorDetailsLoading : ContentPage
	{
		public SensorDetailsLoading()
		{
			// Builds the XAML-declared elements; named elements are unset before this call.
			InitializeComponent();
		}
	}
}
