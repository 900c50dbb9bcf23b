using System;
using Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Modeless;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SensorDetailsSummaryPage : ContentPage
{
    public SensorDetailsSummaryPage()
    {
        try
        {
            // If XAML loading throws, the error is logged and the page is still constructed,
            // possibly partly initialised.
            InitializeComponent();
        }
        catch (Exception ex)
        {
            // Swallowing here keeps navigation from crashing.
            this.LogError(ex);
        }
    }
}
