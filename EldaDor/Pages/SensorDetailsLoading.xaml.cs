/*
 * Loading placeholder page whose XAML is bound to the shared sensor details view model held by
 * App.
 */
using EldaDor.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsLoading
    {
        public SensorDetailsLoading()
        {
            InitializeComponent();
            BindingContext = App.SensorDetailsVm;
        }
    }
}
