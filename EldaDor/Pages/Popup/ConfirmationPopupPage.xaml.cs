/*
 * A popup page that reports the user's choice through the DialogClose event: true when cancel was
 * pressed, false for reset.
 */
using Language;
using Logging;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationPopupPage : PopupPage
    {
        public delegate void DialogCloseDelegate(bool cancelPressed);
        public event DialogCloseDelegate DialogClose;

        public ConfirmationPopupPage() : base()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Any InitializeComponent error is logged, not rethrown, so construction still
                // finishes.
                this.LogError(ex);
            }
            // Taps on the background leave the popup open.
            CloseWhenBackgroundIsClicked = false;
        }

        private void OnReset(object sender, EventArgs eventArgs)
        {
            InvokeDialogClose(false);
        }

        private void OnCancel(object sender, EventArgs eventArgs)
        {
            InvokeDialogClose(true);
        }

        private void InvokeDialogClose(bool cancelPressed)
        {
            // If there are no subscribers, the choice is silently dropped.
            DialogClose?.Invoke(cancelPressed);
        }
    }
}
