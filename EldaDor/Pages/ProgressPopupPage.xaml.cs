/*
 * A popup that shows a progress bar, a message and a Cancel button. Callers push values through
 * the write-only Progress and Message properties and learn of a cancel only through
 * PopupPageClose; the popup does not close itself.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressPopupPage
    {
        public delegate void PopupPageCloseDelegate();

        #region Events

        public event PopupPageCloseDelegate PopupPageClose;

        #endregion

        #region Constructor

        public ProgressPopupPage()
        {
            InitializeComponent();

            // Tapping outside must not dismiss it, since only the Cancel button raises
            // PopupPageClose.
            CloseWhenBackgroundIsClicked = false;
            CancelButton.Text = Language.Strings.Cancel;
        }

        #endregion

        #region Internal

        internal double Progress
        {
            set
            {
                // Skips the update when the named control is absent instead of throwing.
                if (null != ProgressBar)
                {
                    ProgressBar.Progress = value;
                }
            }
        }

        internal string Message
        {
            set
            {
                if (null != MessageLabel)
                {
                    MessageLabel.Text = value;
                }
            }
        }

        #endregion

        #region Events

        private void CancelButton_OnClicked(object sender, EventArgs eventArgs)
        {
            // With no subscriber the tap does nothing.
            PopupPageClose?.Invoke();
        }

        #endregion
    }
}
