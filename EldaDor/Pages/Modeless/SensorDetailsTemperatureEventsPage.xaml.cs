/*
 * Shows a sensor's temperature events in a Xamarin.Forms page. The view model is bound in the
 * constructor and initialized only on the first appearance. While the page is visible, the view
 * model can ask it to scroll its list to an item. Back presses go to a caller-supplied action.
 */
using EldaDor.ViewModels.Items;
using Logging;
using EldaDor.ViewModels.Pages;
using System;
using Xamarin.Forms;

namespace EldaDor.Pages.Modeless
{
    public partial class SensorDetailsTemperatureEventsPage : ContentPage
    {
        public SensorDetailsTemperatureEventsPage(Action onBackButtonPressed,
            SensorDetailsTemperatureEventsViewModel bindingContext)
        {
            // If loading the XAML throws, the error is only logged and construction goes on, so
            // the fields and binding are still set.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                this.LogError(ex);
            }
            _onBackButtonPressed = onBackButtonPressed;
            BindingContext = _viewModel = bindingContext;
        }

        private readonly Action _onBackButtonPressed;

        readonly SensorDetailsTemperatureEventsViewModel _viewModel;
        bool _isInitialized;

        protected override void OnAppearing()
        {
            this.LogInfo("OnAppearing()");

            _viewModel.ScrollToStartPosition += new Action<ListItemViewModelBase>(ScrollToStartPosition);

            base.OnAppearing();
            if (!_isInitialized)
            {
                _viewModel.Initialize();
                _isInitialized = true;
            }
        }

        protected override void OnDisappearing()
        {
            this.LogInfo("OnDisappearing()");

            // A new delegate for the same method and instance compares equal, so this removes the
            // handler added on appearing.
            _viewModel.ScrollToStartPosition -= new Action<ListItemViewModelBase>(ScrollToStartPosition);

            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            _onBackButtonPressed?.Invoke();
            // Returning true marks the press as handled, so the platform does not pop the page
            // itself, even when no action was given.
            return true;
        }

        void ScrollToStartPosition(ListItemViewModelBase item)
        {
            ItemsList.ScrollTo(item, null, ScrollToPosition.Start, false);
        }
    }
}
