/*
 * Shows the platform's open-source license HTML, read from an embedded resource of the app
 * assembly, in a WebView. Web links are sent to the system browser instead of loading inside the
 * page.
 */
using System;
using System.Reflection;
using EldaDor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadMeOssPage
    {
        /// <summary>
        /// Chosen once per process: iOS gets its own file, every other platform the Droid one.
        /// </summary>
        private static readonly string HtmlPath = Device.RuntimePlatform == Device.iOS
            ? "EldaDor.Html.ReadMeOSS.iOS.html"
            : "EldaDor.Html.ReadMeOSS.Droid.html";

        #region Private

        private readonly Assembly _assembly = typeof(App).GetTypeInfo().Assembly;

        #endregion

        public ReadMeOssPage()
        {
            InitializeComponent();

            Title = Language.Strings.OpenSourceLicenses;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Set on every appearance, so the resource is read again each time the page is shown.
            WebView.Source = new HtmlWebViewSource
            {
                Html = ResourceLoader.GetEmbeddedResourceString(_assembly, HtmlPath)
            };
        }

        private void WebView_OnNavigating(object sender, WebNavigatingEventArgs eventArgs)
        {
            // URLs without an "http" prefix continue loading in the WebView; both http and https
            // match the prefix.
            if (!eventArgs.Url.StartsWith("http"))
            {
                return;
            }

            try
            {
                Device.OpenUri(new Uri(eventArgs.Url));
            }
            catch (Exception)
            {
            }

            // Cancelled even when opening fails, so the WebView never leaves the license text for
            // a web link.
            eventArgs.Cancel = true;
        }
    }
}
