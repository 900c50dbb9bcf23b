/*
 * A popup page that shows progress while sensors are read. The constructor loads the layout and
 * shows the per-read counter only when more than one read is expected. The caller then pushes
 * updates through the write-only SensorReadIndex, Progress, SensorId and Message setters. The
 * cancel handler only raises PopupPageClose, so the subscriber must stop the work and close the
 * page.
 */
using System;
using Language;
using Logging;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressPopupPage : PopupPage
    {
        public delegate void PopupPageCloseDelegate();
        /// <summary>
        /// Total reads in this run, fixed at construction and used as the divisor for the per-read
        /// bar.
        /// </summary>
        private readonly int _sensorReadCount;

        public event PopupPageCloseDelegate PopupPageClose;

        public ProgressPopupPage(int sensorReadCount)
        {
            // try/catch due to missing registered dependecies of Rg.Plugins.Popup - preregistered by: Prism.Unity, CommonPrism...
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Construction continues after logging, so XAML-bound controls may be null; the
                // setters below check for that.
                this.LogError(ex);
            }

            // https://github.com/rotorgames/Rg.Plugins.Popup/issues/151
            // if true: CancelProcess event not called -> async thread continue running and could learn memory issues
            CloseWhenBackgroundIsClicked = false;

            if (SensorIdLabel != null)
                SensorIdLabel.Text = Strings.SensorId + ":";

            _sensorReadCount = sensorReadCount;
            // Zero, one or a negative count hides the per-read counter entirely.
            if (_sensorReadCount <= 1)
            {
                SensorReadIndexLabel.IsVisible = false;
                SensorReadIndexProgressBar.IsVisible = false;
            }
            else
            {
                SensorReadIndexLabel.IsVisible = true;
                SensorReadIndexProgressBar.IsVisible = true;

                SensorReadIndex = 0;            // 1. reading -> will be incremented at beginning of new reading
            }
        }

        internal int SensorReadIndex
        {
            set
            {
                SensorReadIndexLabel.Text = string.Format(Strings.SensorIndexOfCount, value, _sensorReadCount);
                // Casts avoid integer division; for example, value 2 of 4 reads gives a progress
                // of 0.5.
                SensorReadIndexProgressBar.Progress = ((Double)value / (Double)_sensorReadCount);
            }
        }

        internal double Progress
        {
            set
            {
                if (ProgressBar != null)
                    ProgressBar.Progress = value;
            }
        }

        internal string SensorId
        {
            set
            {
                if (SensorIdText != null)
                    SensorIdText.Text = value;
            }
        }

        internal string Message
        {
            set
            {
                if (MessageLabel != null)
                    MessageLabel.Text = value;
            }
        }

        private void OnCancel(object sender, EventArgs eventArgs)
        {
            // With no subscriber, tapping cancel does nothing.
            PopupPageClose?.Invoke();
        }
    }
}
