/*
 * Displays sensor shock details bound to a supplied view model, initializing that view model on
 * the first appearance only and handing hardware back presses to an action the caller passes in.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EldaDor.ViewModels.Pages;
using Logging;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsShockDetailsPage : ContentPage
    {
        #region Instance variables

        private readonly Action _onBackButtonPressed;
        private readonly SensorDetailsShockDetailsViewModel _viewModel;
        /// <summary>
        /// Set after the first OnAppearing so Initialize is not repeated when the page reappears.
        /// </summary>
        private bool _isInitialized;

        #endregion


        #region Constructors

        public SensorDetailsShockDetailsPage(Action onBackButtonPressed, SensorDetailsShockDetailsViewModel bindingContext)
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // Errors from loading the XAML are logged, not rethrown, so the back action and
                // binding context are still assigned.
                this.LogError(e);
            }

            _onBackButtonPressed = onBackButtonPressed;
            BindingContext       = _viewModel = bindingContext;
        }

        #endregion


        #region Overrides

        protected override void OnAppearing()
        {
            this.LogInfo($"{nameof(OnAppearing)}()");
            base.OnAppearing();

            if (_isInitialized == false)
            {
                _viewModel.Initialize();
                _isInitialized = true;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            _onBackButtonPressed?.Invoke();
            // Returning true marks the press as handled, blocking default back navigation; with a
            // null action the press does nothing.
            return true;
        }

        #endregion
    }
}
