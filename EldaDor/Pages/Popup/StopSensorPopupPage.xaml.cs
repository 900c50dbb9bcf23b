/*
 * Popup that shows a message with either a horizontal or a vertical hand image. The horizontal
 * view offers a cancel button, while the vertical views hide it, and one of them also shows an OK
 * check. Callers choose the view and its text through the Show methods and hear about cancellation
 * by subscribing to ScanCancel.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopSensorPopupPage : PopupPage
    {
        public StopSensorPopupPage()
        {
            InitializeComponent();
            // Tapping outside the popup does not dismiss it.
            CloseWhenBackgroundIsClicked = false;
        }

        /// <summary>
        /// Every Show method sets all five controls, so a later call fully replaces the earlier
        /// view.
        /// </summary>
        public void ShowHandHorizontal(string message)
        {
            CancelButton.IsVisible = true;
            AlertMessage.Text = message;
            ImageHandHorizontal.IsVisible = true;
            ImageHandVertical.IsVisible = false;
            CheckOk.IsVisible = false;
        }

        public void ShowHandVertical(string message)
        {
            CancelButton.IsVisible = false;
            AlertMessage.Text = message;
            ImageHandHorizontal.IsVisible = false;
            ImageHandVertical.IsVisible = true;
            CheckOk.IsVisible = false;
        }

        public void ShowHandVerticalOk(string message)
        {
            CancelButton.IsVisible = false;
            AlertMessage.Text = message;
            ImageHandHorizontal.IsVisible = false;
            ImageHandVertical.IsVisible = true;
            CheckOk.IsVisible = true;
        }

        public delegate void ScanCancelDelegate();
        public event ScanCancelDelegate ScanCancel;
        void OnCancel(object sender, EventArgs eventArgs)
        {
            // The null-conditional call does nothing when no handler has subscribed.
            ScanCancel?.Invoke();
        }
    }
}
