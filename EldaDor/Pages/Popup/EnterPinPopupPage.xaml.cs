/*
 * Shows a popup whose Pin field starts with the given text and reports the user's OK or Cancel
 * choice through the DialogClose event.
 */
using Language;
using Logging;
using Rg.Plugins.Popup.Pages;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Popup
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class EnterPinPopupPage : PopupPage
    {
        public delegate void DialogCloseDelegate (bool saveData, string enteredPin);
        /// <summary>
        /// OK raises this with true and the field's current text; Cancel raises it with false and
        /// an empty string.
        /// </summary>
        public event DialogCloseDelegate DialogClose;

        public EnterPinPopupPage (string pin)
        {
            try
            {
                InitializeComponent ();
            }
            catch (System.Exception ex)
            {
                this.LogError (ex);
            }

            // Tapping the background leaves the popup open.
            CloseWhenBackgroundIsClicked = false;
            this.Pin.Text = pin;
        }

        private void OnOk (object sender, System.EventArgs eventArgs)
        {
            InvokeDialogClose (true, Pin.Text);
        }

        private void OnCancel (object sender, System.EventArgs eventArgs)
        {
            InvokeDialogClose (false, string.Empty);
        }

        private void InvokeDialogClose (bool saveData, string enteredPin)
        {
            // With no subscriber, the null check makes this a no-op.
            DialogClose?.Invoke (saveData, enteredPin);
        }
    }
}
