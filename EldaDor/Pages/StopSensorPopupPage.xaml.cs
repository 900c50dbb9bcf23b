/*
 * Code-behind for a popup that shows a message with one of three hand images and raises ScanCancel
 * when OnCancel runs. Each Show method makes exactly one image visible, and only
 * ShowHandHorizontal enables the Cancel button. Tapping the background does not close the popup.
 */
using Rg.Plugins.Popup.Animations.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopSensorPopupPage
    {
        public delegate void ScanCancelDelegate();
        public event ScanCancelDelegate ScanCancel;

        public StopSensorPopupPage()
        {
            InitializeComponent();
            CloseWhenBackgroundIsClicked = false;
            ButtonCancel.Text = Language.Strings.Cancel;
        }

        public void ShowHandHorizontal(string message)
        {
            AlertMessage.Text = message;
            HandHorizontal.IsVisible = true;
            HandVertical.IsVisible = false;
            HandVerticalOk.IsVisible = false;
            ButtonCancel.IsEnabled = true;
        }


        public void ShowHandVertical(string message)
        {
            AlertMessage.Text = message;
            HandHorizontal.IsVisible = false;
            HandVertical.IsVisible = true;
            HandVerticalOk.IsVisible = false;
            ButtonCancel.IsEnabled = false;
        }

        public void ShowHandVerticalOk(string message)
        {
            AlertMessage.Text = message;
            HandHorizontal.IsVisible = false;
            HandVertical.IsVisible = false;
            HandVerticalOk.IsVisible = true;
            ButtonCancel.IsEnabled = false;
        }

        private void OnCancel(object sender, EventArgs e)
        {
            // The null-conditional call does nothing when no handler is subscribed. The popup
            // itself is not closed here.
            ScanCancel?.Invoke();
        }
    }
}
