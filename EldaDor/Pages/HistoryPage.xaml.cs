/*
 * Runs the history screen. The constructor builds a HistoryViewModel from the app's IDataService
 * and binds it. List taps go to the view model's command, and appear/disappear events are passed
 * on to the view model.
 */
using Language;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Logging;
using EldaDor.Interfaces;
using EldaDor.ViewModels.Items;
using EldaDor.ViewModels.Pages;

namespace EldaDor.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HistoryPage : ContentPage
	{

        public HistoryViewModel HistoryVm { get; }

        public HistoryPage()
		{
			this.LogInfo("HistoryPage()");
			try
			{
				// A failure here is only logged, so the view model is still created and bound even
				// if the XAML did not load.
				InitializeComponent();
			}
			catch (System.Exception exception)
			{
				this.LogError(exception);
			}

			var dataService = App.GetService<IDataService>();

			this.BindingContext = HistoryVm = new HistoryViewModel(dataService);
		}

        private void HandleItemTapped(object sender, ItemTappedEventArgs eventArgs)
        {
            // Null items are ignored, and the command runs only when it exists and CanExecute
            // accepts the item.
            if (eventArgs.Item == null || HistoryVm == null)
                return;
            else if (HistoryVm.HistoryItemTappedCommand is ICommand command && command.CanExecute(eventArgs.Item))
                command.Execute(eventArgs.Item);
        }
        protected override void OnAppearing()
        {
            this.LogInfo("OnAppearing()");
            base.OnAppearing();
            HistoryVm.OnPageAppearing();
        }
        protected override void OnDisappearing()
        {
            this.LogInfo("OnDisappearing()");
            // The view model is told before the base handler runs, which is the reverse of the
            // order in OnAppearing.
            HistoryVm.OnPageDisappearing();
            base.OnDisappearing();
        }
    }
}
