/*
 * Builds the Xamarin.Forms shell, takes its binding context from the app's service lookup, and
 * logs construction plus the start and end of each navigation.
 */
using Language;
using Logging;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            this.LogInfo("AppShell()");

            // A failure while loading the XAML is logged and swallowed, so the binding context is
            // still set.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                this.LogError(ex);
            }

            BindingContext = App.GetService<ViewModels.Pages.AppShellViewModel>();
        }

        protected override void OnNavigating(ShellNavigatingEventArgs eventArgs)
        {
            // If any part of the target chain is null, the log shows an empty location instead of
            // throwing.
            this.LogInfo($"OnNavigating(Current={eventArgs?.Target?.Location?.OriginalString})");
            base.OnNavigating(eventArgs);
        }

        protected override void OnNavigated(ShellNavigatedEventArgs eventArgs)
        {
            this.LogInfo($"OnNavigated(Current={eventArgs?.Current?.Location?.OriginalString})");
            base.OnNavigated(eventArgs);
        }
    }
}
