/*
 * Xamarin.Forms page that creates its own LiveViewViewModel as binding context and forwards
 * appearing and disappearing events to it, logging each step.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Logging;

using EldaDor.Services;
using EldaDor.ViewModels.Items;
using EldaDor.ViewModels.Pages;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveViewPage : ContentPage
    {
        private readonly LiveViewViewModel _liveVm;

        public LiveViewPage()
        {
            this.LogInfo();

            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // XAML load errors are logged and swallowed, so the view model is still created
                // and bound.
                this.LogError(e);
            }

            BindingContext =
            _liveVm= new LiveViewViewModel();

        }
        protected override void OnAppearing()
        {
            this.LogInfo("OnAppearing()");

            base.OnAppearing();

            // The base handler runs first here, the reverse of the disappearing order.
            _liveVm.OnPageAppearing();
        }
        protected override void OnDisappearing()
        {
            this.LogInfo("OnDisappearing()");

            _liveVm.OnPageDisappearing();

            // 最後に呼ぶ
            base.OnDisappearing();
        }
    }
}
