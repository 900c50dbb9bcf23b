/*
 * Shows a popup for editing a caller-supplied email-address string and reports the result through
 * DialogClose: OK sends true with the edited text, and Cancel sends false with an empty string.
 */
using System;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAddressesPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public delegate void DialogCloseDelegate(bool saveData, string emailAddresses);
        public event DialogCloseDelegate DialogClose;

        public EditAddressesPopupPage(string emailAddresses)
        {
            InitializeComponent();

            // Stops a tap outside the popup from dismissing it without a DialogClose call.
            CloseWhenBackgroundIsClicked = false;

            SettingsEmail.Text = Language.Strings.SettingsEmail;
            EmailLabel.Text = Language.Strings.EmailLabel;
            ButtonOk.Text = Language.Strings.Ok;
            ButtonCancel.Text = Language.Strings.Cancel;
            EmailAddresses.Text = emailAddresses;
        }

        private void OnOk(object sender, EventArgs eventArgs)
        {
            InvokeDialogClose(true, EmailAddresses.Text);
        }

        private void OnCancel(object sender, EventArgs eventArgs)
        {
            InvokeDialogClose(false, string.Empty);
        }

        private void InvokeDialogClose(bool saveData, string emailAddresses)
        {
            // With no handler attached nothing happens; this code never removes the popup itself.
            DialogClose?.Invoke(saveData, emailAddresses);
        }
    }
}
