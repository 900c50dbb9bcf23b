/*
 * Shows environmental-condition details bound to a caller-supplied view model and passes back
 * presses to a callback. While visible, it listens for the view model's scroll requests to move
 * the list to an item.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EldaDor.ViewModels.Pages;
using EldaDor.ViewModels.Items;
using Logging;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsEnvironmentalConditionPage : ContentPage
    {
        private readonly Action _onBackButtonPressed;
        private readonly SensorDetailsEnvironmentalConditionsViewModel _viewModel;
        /// <summary>
        /// Lets Initialize run only on the first OnAppearing.
        /// </summary>
        private bool _isInitialized = false;


        public SensorDetailsEnvironmentalConditionPage(Action onBackButtonPressed, SensorDetailsEnvironmentalConditionsViewModel bindingContext)
        {
            // Layout errors are logged, not thrown, so the fields are still set.
            try
            {
                InitializeComponent();
            }
            catch(Exception error)
            {
                this.LogError(error);
            }
            _onBackButtonPressed = onBackButtonPressed;
            BindingContext = _viewModel = bindingContext;
        }

        protected override void OnAppearing()
        {
            this.LogInfo($"OnAppearing()");
            // Paired with the removal in OnDisappearing, so the handler is attached once, and only
            // while the page is shown.
            _viewModel.ScrollToStartPosition += ScrollToStartPosition;
            base.OnAppearing();
            if(!_isInitialized)
            {
                _viewModel.Initialize();
                _isInitialized = true;
            }
        }

        protected override void OnDisappearing()
        {
            this.LogInfo($"OnDisappearing()");
            _viewModel.ScrollToStartPosition -= ScrollToStartPosition;
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            _onBackButtonPressed?.Invoke();
            // True marks the press as handled, which skips the default navigation.
            return true;
        }

        private void ScrollToStartPosition(ListItemViewModelBase item)
        {
            // Moves the item to the top of ItemsList without animation.
            ItemsList.ScrollTo(item, null, ScrollToPosition.Start, false);
        }
    }
}
