/*
 * Popup page showing an editable email address text that reports the user's choice through
 * DialogClose: OK sends true with the current text, Cancel sends false with an empty string.
 */
using DataModel;
using System;
using Logging;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Popup;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EditAddressesPopupPage : Rg.Plugins.Popup.Pages.PopupPage
{
    public delegate void DialogCloseDelegate(bool saveData, string emailAddresses);
    public event DialogCloseDelegate DialogClose;

    public EditAddressesPopupPage(string emailAddresses)
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception e)
        {
            this.LogError(e);
        }

        // Tapping outside the popup does not close it, so OK or Cancel is the only way out.
        CloseWhenBackgroundIsClicked = false;

        EmailAddresses.Text = emailAddresses;
    }

    private void OnOk(object sender, EventArgs eventArgs)
    {
        InvokeDialogClose(true, EmailAddresses.Text);
    }

    private void OnCancel(object sender, EventArgs eventArgs)
    {
        InvokeDialogClose(false, "");
    }

    private void InvokeDialogClose(bool saveData, string emailAddresses)
    {
        // With no subscriber attached, the choice is dropped.
        DialogClose?.Invoke(saveData, emailAddresses);
    }
}
