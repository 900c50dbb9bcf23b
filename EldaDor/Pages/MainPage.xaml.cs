/*
 * Hosts a menu whose selection swaps the detail area. The handler builds the chosen item's target
 * page by reflection, wraps it in a NavigationPage, shows it and hands that same NavigationPage to
 * the shared navigation service, then resets the menu and hides it.
 */
using EldaDor.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage
    {
        #region Private

        private readonly INavigationService _navigationService;

        #endregion

        #region Constructors

        public MainPage()
        {
            InitializeComponent();
            // Taken from App, so App.NavigationServiceInstance must be set before this page is
            // built, or a selection fails at SetNavigationPage.
            _navigationService = App.NavigationServiceInstance;

            MainNavigationPage.NavigationItemSelected += OnNavigationItemSelected;
        }

        #endregion

        #region Public

        public void SelectNavigationItem(System.Type typeOfPage) => MainNavigationPage.SelectNavigationItem(typeOfPage);

        #endregion

        #region Events

        private async void OnNavigationItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MainNavigationItem;

            if (item == null)
            {
                return;
            }

            // TargetType needs a public parameterless constructor and must derive from Page, or
            // the call or the cast throws.
            var page = new NavigationPage((Page) System.Activator.CreateInstance(item.TargetType));

            Detail = page;
            await _navigationService.SetNavigationPage(page);

            MainNavigationPage.ResetNavigationItem();
            IsPresented = false;
        }
        #endregion
    }
}
