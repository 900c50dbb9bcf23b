/*
 * Shows a list of shock-event items bound to a view model supplied by the caller. While the page
 * is visible, it scrolls that list whenever the view model asks it to. It initializes the view
 * model the first time the page appears and hands back presses to a caller-supplied action.
 */
using System;
using EldaDor.ViewModels.Pages;
using EldaDor.ViewModels.Items;
using Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsShockEventsPage 
    {
        readonly Action _onBackButtonPressed;
        readonly SensorDetailsShockEventsViewModel _viewModel;
        bool _isInitialized;

        public SensorDetailsShockEventsPage(Action onBackButtonPressed, SensorDetailsShockEventsViewModel bindingContext)
        {
            // Layout errors are logged instead of rethrown, so the page is still built and bound.
            try
            {
                InitializeComponent();
            }
            catch(Exception e)
            {
                this.LogError(e);
            }

            _onBackButtonPressed = onBackButtonPressed;

            BindingContext = _viewModel = bindingContext;
        }

        protected override void OnAppearing()
        {
            this.LogInfo("OnAppearing()");

            // This is paired with the unsubscribe in OnDisappearing, so repeated appearances never
            // stack duplicate handlers.
            _viewModel.ScrollToStartPosition += ScrollToStartPosition;

            base.OnAppearing();

            // This flag stops a later reappearance from initializing the view model again.
            if (_isInitialized == false)
            {
                _viewModel.Initialize();

                _isInitialized = true;
            }
        }

        protected override void OnDisappearing()
        {
            this.LogInfo("OnDisappearing()");

            _viewModel.ScrollToStartPosition -= ScrollToStartPosition;

            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            _onBackButtonPressed?.Invoke();

            // Returning true blocks the default back navigation, so the callback alone decides
            // what happens.
            return true;
        }

        void ScrollToStartPosition(ListItemViewModelBase item)
        {
            ItemsList.ScrollTo(item, position: ScrollToPosition.Start, animate: false);
        }
    }
}
