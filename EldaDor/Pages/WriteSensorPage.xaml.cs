/*
 * Page that creates its own WriteSensorViewModel as binding context and forwards appearing and
 * disappearing events to it.
 */
using System;
using EldaDor.ViewModels.Pages;
using Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WriteSensorPage : ContentPage
{
    private readonly WriteSensorViewModel _writeSensorVm;

    public WriteSensorPage()
    {
        this.LogInfo("WriteSensorPage()");

        // A failing InitializeComponent is only logged, so the view model is still created and
        // bound.
        try
        {
            InitializeComponent();
        }
        catch (Exception ex)
        {
            this.LogError(ex);
        }

        BindingContext = _writeSensorVm = new();
        _writeSensorVm.Page = this;
    }

    protected override void OnAppearing()
    {
        this.LogInfo("OnAppearing()");

        base.OnAppearing();
        _writeSensorVm.OnPageAppearing();
    }

    protected override void OnDisappearing()
    {
        this.LogInfo("OnDisappearing()");

        // The view model is told before the base handler runs, the reverse of OnAppearing.
        _writeSensorVm.OnPageDisappearing();        
        base.OnDisappearing();
    }

}
