/*
 * Backs the About page. When the page appears, it builds a complete HTML document on a background
 * task, wraps an embedded HTML page for the current language in fixed inline styling, and
 * publishes the result through HtmlSource. IsBusy is set before the task starts and cleared in
 * finally, so it ends false even when loading fails. The command navigates to the open-source
 * readme page through a Shell route.
 */
using EldaDor.Helpers;
using Language;
using Logging;
using System;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Pages
{
    public class AboutViewModel : CommonViewModel
    {
        /// <summary>
        /// The assembly that holds the embedded HTML resources, resolved once for all instances.
        /// </summary>
        private static readonly Assembly Assembly = typeof(App).GetTypeInfo().Assembly;
        private HtmlWebViewSource _htmlSource;

        public AboutViewModel()
        {
            this.LogInfo($"AboutViewModel()");
            // Shows the name, a space, V and the version string, so version 1.2 gives "Name V1.2".
            VersionText = $"{AppInfo.Name} V{AppInfo.VersionString}";
            ShowReadMeOssCommand = new Command(ShowReadMeOssExecute);
        }

        public string VersionText { get; }
        public bool ShowDebugInfos { get; }
        public string VersionDetails { get; }

        public HtmlWebViewSource HtmlSource
        {
            get { return _htmlSource; }
            set { SetProperty(ref _htmlSource, value); }
        }
        public ICommand ShowReadMeOssCommand { get; }

        internal void OnPageAppearing()
        {
            // Set on the calling thread before the work is queued, so the page shows busy at once.
            IsBusy = true;
            // The task is not awaited: the method returns immediately, and the HTML arrives later
            // through HtmlSource.
            Task.Run(new Action(() =>
            {
                try
                {
                    // German is chosen only when Strings.Culture is set and its two-letter code
                    // equals "de" in any letter case; a null culture falls back to English.
                    bool isGermanCulture = Strings.Culture != null && Strings.Culture.TwoLetterISOLanguageName
                                               .Equals("de", StringComparison.OrdinalIgnoreCase);
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<!DOCTYPE html>\r\n");
                    // The lang attribute and the embedded file chosen below follow the same
                    // culture check, so they always agree.
                    sb.Append("<html lang=\"" + (isGermanCulture ? "de" : "en") + "\">\r\n");
                    sb.Append("<head>\r\n");
                    sb.Append("<meta name=\"viewport\" content=\"width=device-width,initial-scale=1,maximum-scale=1\"/>\r\n");
                    sb.Append("<meta name=\"format-detection\" content=\"telephone=no\" >\r\n");
                    sb.Append("<meta charset = \"utf-8\" >\r\n");
                    // h1, h2 and p sizes are in em, relative to the 80% body size; for example, h1
                    // at 1.4em comes out at 1.4 × 80% = 112% of the default font size.
                    sb.Append("<style >\r\n");
                    // general body
                    sb.Append("    body {\r\n");
                    sb.Append("        font-size: 80%;\r\n");
                    sb.Append("        font-family: -apple-system, \"San Francisco\", \"Helvetica Neue\", Helvetica, \"Lucida Grande\", ");
                    sb.Append("\"Droid Sans\", Roboto, \"Segoe UI\", Arial, sans-serif;\r\n");
                    sb.Append("        background-color: #F7F8F9;\r\n");
                    sb.Append("        margin: 0;\r\n");
                    sb.Append("    }\r\n");
                    // headers general                    
                    sb.Append("    h1 {\r\n");
                    sb.Append("        font-weight: 500;\r\n");
                    sb.Append("        font-size: 1.4em;\r\n");
                    sb.Append("        color: #455A64;\r\n");
                    sb.Append("        margin-top: 0.4em;\r\n");
                    sb.Append("        margin-bottom: 0.4em;\r\n");
                    sb.Append("    }\r\n");
                    // headers 2
                    sb.Append("    h2 {\r\n");
                    sb.Append("        font-weight: 500;\r\n");
                    sb.Append("        font-size: 1.1em;\r\n");
                    sb.Append("        color: #455A64;\r\n");
                    sb.Append("        margin-top: 0.5em;\r\n");
                    sb.Append("        margin-bottom: 0.3em;\r\n");
                    sb.Append("    }\r\n");
                    // paragraphs
                    sb.Append("    p {\r\n");
                    sb.Append("        font-size: 1.0em;\r\n");
                    sb.Append("        line-height: 130 %;\r\n");
                    sb.Append("        color: #455A64;\r\n");
                    sb.Append("        word-wrap: break-word;\r\n");
                    sb.Append("        margin-top: 0.2em;\r\n");
                    sb.Append("        margin-bottom: 0.2em;\r\n");
                    sb.Append("    }\r\n");
                    sb.Append("</style>\r\n");
                    sb.Append("</head>\r\n");
                    sb.Append("<body>\r\n");
                    // The chosen embedded page is inserted unchanged between the body tags, so it
                    // must hold body content only, not a full document.
                    sb.Append(ResourceLoader.
                        GetEmbeddedResourceString(Assembly, (isGermanCulture ? HtmlPathDe : HtmlPath)));
                    sb.Append("</body>\r\n");
                    sb.Append("</html>");
                    // Assigned only after the whole string is built, so a bound view never sees a
                    // partial document.
                    HtmlSource = new HtmlWebViewSource { Html = sb.ToString() };
                }
                catch (Exception ex)
                {
                    // Any exception is logged and swallowed; HtmlSource then keeps its previous
                    // value.
                    this.LogError(ex);
                }
                finally
                {
                    IsBusy = false;
                }
            }));
        }

        private async void ShowReadMeOssExecute()
        {
            this.LogInfo($"ShowReadMeOssExecute()");
            // Navigates relative to the current Shell location, using the route name
            // "ReadMeOssPage".
            await Shell.Current.GoToAsync("ReadMeOssPage");
        }


        /// <summary>
        /// Manifest resource names are the default namespace, the folder and the file name joined
        /// by dots.
        /// </summary>
        private string HtmlPath => "EldaDor.Html.Impressum.html";
        private string HtmlPathDe => "EldaDor.Html.Impressum_de.html";
    }
}
