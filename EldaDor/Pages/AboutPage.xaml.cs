/*
 * Builds the About page, binds it to an AboutViewModel that is notified each time the page
 * appears, and turns rapid taps on the logo into a request to show developer tools. Links in its
 * web view whose URL starts with "http" open through the system launcher instead of inside the
 * view.
 */
using System;
using EldaDor.ViewModels.Pages;
using Logging;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage
    {
        private readonly AboutViewModel _aboutVm;
        private int _tapCount;
        private DateTime _lastTapTime;

        public AboutPage()
        {
            this.LogInfo();
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                this.LogError(e);
            }

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapped;
            // AppLogo can be null if InitializeComponent threw above, so the recognizer is
            // attached only when it exists.
            AppLogo?.GestureRecognizers.Add(tapGestureRecognizer);

            BindingContext = _aboutVm = new AboutViewModel();
        }

        protected override void OnAppearing()
        {
            this.LogInfo();
            base.OnAppearing();
            _aboutVm.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            this.LogInfo();
            base.OnDisappearing();
        }

        private void OnTapped(object sender, EventArgs eventArgs)
        {
            // Handle the tap count and open the developer tools if needed
            if (_lastTapTime == default ||
                _lastTapTime + TimeSpan.FromMilliseconds(500) < DateTime.UtcNow)
            {
                // The first tap, or a tap more than 500 ms after the previous one, restarts the
                // count at 1; taps 400 ms apart reach 7 on the seventh tap.
                _tapCount = 1;
                _lastTapTime = DateTime.UtcNow;
                return;
            }

            _tapCount++;
            _lastTapTime = DateTime.UtcNow;

            if (_tapCount < 7)
            {
                return;
            }
            // Clearing the time makes the next tap start a new sequence at 1.
            _lastTapTime = default;
            (Application.Current as App)?.ShowDeveloperTools();
        }

        private void WebView_OnNavigating(object sender, WebNavigatingEventArgs eventArgs)
        {
            if (!eventArgs.Url.StartsWith("http"))
            {
                return;
            }

            try
            {
                Launcher.OpenAsync(new Uri(eventArgs.Url));
            }
            catch (Exception exception)
            {
                this.LogError(exception);
            }

            // Navigation is cancelled even when launching fails, so the web view never loads the
            // page itself.
            eventArgs.Cancel = true;
        }
    }
}
