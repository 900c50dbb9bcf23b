/*
 * Shows an embedded HTML page in a web view, choosing an Android or iOS file by the running
 * platform. Links starting with "http" open through the system launcher and are cancelled in the
 * view.
 */
using System;
using System.Reflection;
using EldaDor.Helpers;
using Logging;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Modeless;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReadMeOssPage : ContentPage
{
    private readonly Assembly _assembly = typeof(App).GetTypeInfo().Assembly;

    public ReadMeOssPage()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception e)
        {
            this.LogError(e);
        }
    }

    protected override void OnAppearing()
    {
        this.LogInfo("OnAppearing()");
        base.OnAppearing();
        // The HTML is read again on every appearance, from the assembly that holds App.
        WebView.Source = new HtmlWebViewSource
        {
            Html = ResourceLoader.GetEmbeddedResourceString(_assembly, HtmlPath)
        };
    }

    private void WebView_OnNavigating(object sender, WebNavigatingEventArgs eventArgs)
    {
        // Other URLs navigate inside the view as usual.
        if (!eventArgs.Url.StartsWith("http"))
        {
            return;
        }

        try
        {
            Launcher.OpenAsync(new Uri(eventArgs.Url));
        }
        catch (Exception)
        {
            // ignored
        }

        // Set even when launching throws, so an http link never loads inside the view.
        eventArgs.Cancel = true;
    }

    /// <summary>
    /// Every platform other than Android gets the iOS file.
    /// </summary>
    private static readonly string HtmlPath =
        DeviceInfo.Platform.Equals(DevicePlatform.Android)
            ? "EldaDor.Html.ReadMeOSS.Droid.html"
            : "EldaDor.Html.ReadMeOSS.iOS.html";
}
