/*
 * Shows the given view model's sensor activity events, initializing it only on the page's first
 * appearance, and routes hardware back presses to a callback supplied by the caller.
 */
using System;
using Logging;
using EldaDor.ViewModels.Pages;
using EldaDor.ViewModels.Items;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Modeless;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SensorDetailsActivityEventsPage : ContentPage
{
    private readonly Action _onBackButtonPressed;
    private readonly SensorDetailsActivityEventsViewModel _viewModel;
    private bool _isInitialized;

    public SensorDetailsActivityEventsPage(Action onBackButtonPressed, SensorDetailsActivityEventsViewModel bindingContext)
    {
        // XAML load failures are logged, not rethrown, so the page still gets its binding context.
        try
        {
            InitializeComponent();
        }
        catch (Exception e)
        {
            this.LogError(e);
        }

        _onBackButtonPressed = onBackButtonPressed;
        BindingContext = _viewModel = bindingContext;
    }

    protected override void OnAppearing()
    {
        this.LogInfo("OnAppearing()");
        base.OnAppearing();
        // Later appearances skip Initialize.
        if (!_isInitialized)
        {
            _viewModel.Initialize();
            _isInitialized = true;
        }
    }

    protected override bool OnBackButtonPressed()
    {
        _onBackButtonPressed?.Invoke();
        // Returning true cancels the default back navigation, even when the callback is null.
        return true;
    }
}
