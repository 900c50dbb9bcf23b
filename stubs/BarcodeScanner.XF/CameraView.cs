// Stands in for GoogleVisionBarCodeScanner.CameraView, OnDetectedEventArg and BarcodeResult: the phone's camera preview.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GoogleVisionBarCodeScanner
{
    public class BarcodeResult
    {
        public string RawValue { get; set; }
    }

    public class OnDetectedEventArg : EventArgs
    {
        public List<BarcodeResult> BarcodeResults { get; set; }
    }

    public class CameraView : View
    {
        public static readonly BindableProperty VibrationOnDetectedProperty =
            BindableProperty.Create(nameof(VibrationOnDetected), typeof(bool), typeof(CameraView), true);

        /// <summary>
        /// RequestedFPS and ScanInterval are only stored in this stub, since no camera runs; in the
        /// library they set the preview's frame rate and the milliseconds between scans.
        /// </summary>
        public static readonly BindableProperty RequestedFPSProperty =
            BindableProperty.Create(nameof(RequestedFPS), typeof(float?), typeof(CameraView));

        public static readonly BindableProperty ScanIntervalProperty =
            BindableProperty.Create(nameof(ScanInterval), typeof(int), typeof(CameraView), 500);

        private static readonly List<WeakReference<CameraView>> Views = new List<WeakReference<CameraView>>();

        public CameraView()
        {
            lock (Views)
            {
                Views.RemoveAll(view => !view.TryGetTarget(out _));
                Views.Add(new WeakReference<CameraView>(this));
            }
            // A camera view that opens starts the camera with detection on.
            Methods.SetIsScanning(true);
        }

        public event EventHandler<OnDetectedEventArg> OnDetected;

        public bool VibrationOnDetected
        {
            get => (bool)GetValue(VibrationOnDetectedProperty);
            set => SetValue(VibrationOnDetectedProperty, value);
        }

        public float? RequestedFPS
        {
            get => (float?)GetValue(RequestedFPSProperty);
            set => SetValue(RequestedFPSProperty, value);
        }

        public int ScanInterval
        {
            get => (int)GetValue(ScanIntervalProperty);
            set => SetValue(ScanIntervalProperty, value);
        }

        /// <summary>
        /// The phone's camera sees a code with the text rawValue: every camera view on the page shown
        /// detects it while scanning is on, and scanning then pauses. True if a view detected it.
        /// </summary>
        public static Task<bool> See(string rawValue) => MainThread.InvokeOnMainThreadAsync(() =>
        {
            List<CameraView> shown;
            lock (Views)
                shown = Views.Select(view => view.TryGetTarget(out var target) ? target : null).Where(IsShown).ToList();
            if (!Methods.IsScanning || shown.Count == 0)
                return Task.FromResult(false);

            Methods.SetIsScanning(false);
            foreach (var view in shown)
            {
                if (view.VibrationOnDetected)
                    Vibration.Vibrate();
                view.OnDetected?.Invoke(view, new OnDetectedEventArg { BarcodeResults = new List<BarcodeResult> { new BarcodeResult { RawValue = rawValue } } });
            }
            return Task.FromResult(true);
        });

        private static bool IsShown(CameraView view)
        {
            Element element = view;
            while (element != null && !(element is Page))
            {
                if (element is VisualElement visual && !visual.IsVisible)
                    return false;
                element = element.Parent;
            }
            return element != null && element == ShownPage();
        }

        private static Page ShownPage()
        {
            var main = Application.Current?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault()
                   ?? (main as Shell)?.CurrentPage
                   ?? main?.Navigation.NavigationStack.LastOrDefault()
                   ?? main;
        }
    }
}
