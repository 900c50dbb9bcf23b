using System;
using System.Collections.Generic;
using EldaDor.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Language;

namespace EldaDor.Pages
{
    /// <summary>
    /// Menü-Item für die Hauptnavigation.
    /// </summary>
    public class MainNavigationItem
    {
        /// <summary>
        /// Beschriftung in der Navigation.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gibt den Seitentyp an, der beim Aufruf dieses Punktes angezeigtwerden soll.
        /// </summary>
        public Type TargetType { get; set; }

        /// <summary>
        /// Das Image für den Navigationspunkt.
        /// </summary>
        public string ImageSource { get; set; }
    }

    /// <summary>
    /// Hauptnavigation der App.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainNavigationPage : ContentPage
    {
        #region Private Felder und Properties
        /// <summary>
        /// Eine Liste mit allen Seiten der Hautpnavigation.
        /// </summary>
        private readonly List<MainNavigationItem> _mainNavigationItems;
        #endregion

        /// <summary>
        /// Hauptnavigation der App.
        /// </summary>
        public MainNavigationPage()
        {
            InitializeComponent();

            // Title, headers and menu entries are read once here; later changes to the helper do
            // not update this page.
            IOemHelper oemHelper = App.OemHelper;

            // Header Text setzen
            this.Title = oemHelper.SensorName; //wird in Actionbar angezeigt.
            MainHeader.Text = oemHelper.SensorName;
            SubHeader.Text = oemHelper.SensorDescription;

            //Seiten mit NavigationsItems hinterlegen.
            _mainNavigationItems = new List<MainNavigationItem>
            {
                new MainNavigationItem {Title = Strings.MenuReadSensor, TargetType = typeof(ReadSensorPage), ImageSource = "NavIconReadSensor.png"},
            };

            // The stop entry is inserted directly after the read entry, so the indexes of all
            // later entries depend on whether it is present.
            if (oemHelper.IsStopSensorSupported && Device.RuntimePlatform == Device.Android)
            {
                _mainNavigationItems.Add(new MainNavigationItem {Title = Strings.MenuStopSensor, TargetType = typeof(StopSensorPage), ImageSource = "NavIconStopSensor.png"});
            }

            // The order of these additions is the order shown in the menu.
            _mainNavigationItems.Add(new MainNavigationItem { Title = Strings.MenuDataHistory, TargetType = typeof(HistoryPage), ImageSource = "NavIconHistory.png"});
            _mainNavigationItems.Add(new MainNavigationItem {Title = Strings.MenuSettings, TargetType = typeof(SettingsPage), ImageSource = "NavIconSettings.png"});
            _mainNavigationItems.Add(new MainNavigationItem { Title = Strings.MenuAbout, TargetType = typeof(AboutPage), ImageSource = "NavIconAbout.png"});

            //hinterlege iterablecollection mit view in der xaml-datei.
            ListViewNavigation.ItemsSource = _mainNavigationItems;
        }

        /// <summary>
        /// Selektiert den Navigatin-Item für die angegebene Page-Klasse.
        /// </summary>
        /// <param name="typeOfPage">Typ der Page-Klasse.</param>
        public void SelectNavigationItem(Type typeOfPage)
        {
            // Only the first entry whose TargetType equals the type exactly is selected; a
            // subclass of a target page does not match, and a type with no entry leaves the
            // current selection unchanged.
            for (int i = 0; i < _mainNavigationItems.Count; i++)
            {
                if (_mainNavigationItems[i].TargetType != typeOfPage)
                    continue;

                SelectNavigationItem(i);
                break;
            }
        }

        /// <summary>
        /// Selektiert den Navigationspunkt mit dem übergebenen Index.
        /// (0 ist der erste Eintrag.)
        /// </summary>
        /// <param name="index">Index des zu selektierenden Eintrags.</param>
        private void SelectNavigationItem(int index)
        {
            // Out-of-range indexes are clamped to the first or last entry instead of throwing.
            // With an empty list the clamp gives -1 and the indexer would throw, but the
            // constructor always adds at least four entries.
            if (index < 0)
                index = 0;
            if (index >= _mainNavigationItems.Count)
                index = _mainNavigationItems.Count - 1;

            ListViewNavigation.SelectedItem =
                _mainNavigationItems[index];
        }

        /// <summary>
        /// Navigaton-Item wird selektiert.
        /// </summary>
        public event EventHandler<SelectedItemChangedEventArgs>
            NavigationItemSelected
        {
            // Handlers are attached straight to the ListView, so they fire on every change of
            // SelectedItem, including selections made in code and the reset to null, where the
            // event args carry a null item.
            add { ListViewNavigation.ItemSelected += value; }
            remove { ListViewNavigation.ItemSelected -= value; }
        }

        /// <summary>
        /// Selektion der Einträge in der Hautpnavigation
        /// zurücksetzen, sodass der aktuell ausgewählte in Sensor nocheinmal 
        /// ausgewählt werden kann.
        /// </summary>
        internal void ResetNavigationItem()
        {
            // Clearing the selection lets the same entry be chosen again, because ItemSelected is
            // raised only when the selection changes.
            ListViewNavigation.SelectedItem = null;
        }

    }
}
