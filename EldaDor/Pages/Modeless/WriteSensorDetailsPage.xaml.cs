/*
 * Creates a Xamarin.Forms page whose bindings come from a view model built around the given sensor
 * model.
 */
using System;
using EldaDor.Models;
using EldaDor.ViewModels.Pages;
using Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WriteSensorDetailsPage : ContentPage
    {
        public WriteSensorDetailsPage(GlogSensorModel glogSensorModel)
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                this.LogError(ex);
            }

            // Runs after the try block, so the view model is set even when InitializeComponent
            // throws and the error is only logged.
            BindingContext = new WriteSensorDetailsViewModel(glogSensorModel);
        }
    }
}
