/*
 * Code-behind for a Xamarin.Forms page that loads its XAML, creates a DeveloperToolsViewModel as
 * the binding context and hands it a reference back to the page. List-item taps are forwarded to
 * the view model's command, and each appearance is reported to the view model.
 */
namespace EldaDor.Pages;

using System;
using Logging;
using ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DeveloperToolsPage
{
    public DeveloperToolsViewModel DeveloperToolsVm { get; }
    
    public DeveloperToolsPage()
    {
        this.LogInfo($"{nameof(DeveloperToolsPage)}()");

        // A XAML load failure is only logged, so the view model is still created and bound
        // afterwards.
        try
        {
            this.InitializeComponent();
        }
        catch (Exception ex)
        {
            this.LogError(ex);
        }
        
        // Setup the view model.
        BindingContext = this.DeveloperToolsVm = new DeveloperToolsViewModel();
        this.DeveloperToolsVm.Page = this;
    }
    
    private void HandleItemTapped(object sender, ItemTappedEventArgs eventArgs)
    {
        if (eventArgs.Item is null)
            return;
        
        var logItemTapCommand = this.DeveloperToolsVm.LogItemTappedCommand;
        // The tapped item goes to the command only when the command exists and accepts that item.
        if (logItemTapCommand is null || !logItemTapCommand.CanExecute(eventArgs.Item))
            return;
        
        logItemTapCommand.Execute(eventArgs.Item);
    }
    
    
    protected override void OnAppearing()
    {
        this.LogInfo($"{nameof(OnAppearing)}()");

        base.OnAppearing();
        // Runs after the base handler on every appearance, not just the first.
        this.DeveloperToolsVm.OnPageAppearing();
    }
    
    protected override void OnDisappearing()
    {
        this.LogInfo($"{nameof(OnDisappearing)}()");

        base.OnDisappearing();
    }
}
