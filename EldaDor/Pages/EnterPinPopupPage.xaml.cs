/*
 * Shows a PIN entry popup, prefilled with the given PIN and with localized labels, and reports the
 * result through DialogClose: OK sends true with the field's current text, Cancel sends false with
 * an empty string.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace EldaDor.Pages {
  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class EnterPinPopupPage : PopupPage {
    public delegate void DialogCloseDelegate(bool saveData, String enteredPin);
    public event DialogCloseDelegate DialogClose;

    public EnterPinPopupPage(String pin) {
      InitializeComponent();

      // A tap outside the popup does not dismiss it.
      CloseWhenBackgroundIsClicked = false;

      Password.Text = Language.Strings.Password;
      ShowEvents.Text = Language.Strings.ShowEvents;
      ButtonOk.Text = Language.Strings.Ok;
      ButtonCancel.Text = Language.Strings.Cancel;

      Pin.Text = pin;
    }

    private void OnOk(object sender, EventArgs eventArgs) {
      InvokeDialogClose(true, Pin.Text);
    }

    private void OnCancel(object sender, EventArgs eventArgs) {
      InvokeDialogClose(false, string.Empty);
    }

    private void InvokeDialogClose(bool saveData, String enteredPin) {
      // With no subscriber, the result is dropped.
      DialogClose?.Invoke(saveData, enteredPin);
    }
  }
}
