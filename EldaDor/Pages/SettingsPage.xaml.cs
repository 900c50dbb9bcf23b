/*
 * Builds a Xamarin.Forms settings screen in code and binds it to a SettingsViewModel, which is
 * created with NFC and geolocation services taken from the app's service lookup. The constructor
 * builds the view tree first and assigns the binding context afterwards. Bindings are declared by
 * property-name strings, so they resolve once the view model is assigned. Page-local styles are
 * registered before any section is built, because every style and color lookup goes through
 * GetStaticResource, which checks the page dictionary before the application one. Four sections
 * share helpers for their header, button frame and info text, and page lifecycle events are
 * forwarded to the view model.
 */
using System;
using EldaDor.Interfaces;
using EldaDor.ViewModels.Pages;
using Language;
using Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// This is the same instance used as BindingContext, kept typed so the back-button and
        /// lifecycle overrides can call into the view model directly.
        /// </summary>
        private readonly SettingsViewModel _settingsVm;
        public SettingsPage()
        {
            this.LogInfo("SettingsPage()");
            // If building the view throws, the error is only logged and construction continues, so
            // the page may end up with partial or no content but still receives its view model.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                this.LogError(ex);
            }

            INfcService nfcService = App.GetService<INfcService>();
            IGeoLocationService geoLocationService = App.GetService<IGeoLocationService>();
            // The view model is assigned after the view tree exists, and every SetBinding path
            // made during construction resolves against it from this point on.
            BindingContext = _settingsVm = new SettingsViewModel(nfcService, geoLocationService);
        }

        /// <summary>
        /// Returning true consumes the back press, so while an address edit is active the page
        /// stays put; otherwise the base navigation behavior decides.
        /// </summary>
        protected override bool OnBackButtonPressed() => _settingsVm.IsEditAddressActive || base.OnBackButtonPressed();
        protected override void OnAppearing()
        {
            this.LogInfo("OnAppearing()");

            base.OnAppearing();
            // The view model is notified after the base appearing logic, and on disappearing it is
            // notified before the base logic, so its work is nested inside the page's own
            // lifecycle.
            _settingsVm.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            this.LogInfo("OnDisappearing()");

            _settingsVm.OnPageDisappearing();
            base.OnDisappearing();
        }

        /// <summary>
        /// Resources must be assigned before anything else here, because the section builders look
        /// up the page-local styles through GetStaticResource. The busy spinner and the scroll view
        /// share row 0 and bind to IsBusy and IsNotBusy, so they replace each other in the same
        /// row. Row 1 holds the logo, with its height taken from the AppLogoRowHeight resource.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = CreatePageResources();

            Title = Strings.MenuSettings;
            this.SetBinding(Page.IsBusyProperty, nameof(SettingsViewModel.IsBusy));
            Style = (Style)GetStaticResource("ContentPageStyle");

            var mainGrid = new Grid
            {
                Style = (Style)GetStaticResource("ContentMainGridStyle")
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)GetStaticResource("AppLogoRowHeight") });

            var busyLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            busyLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsViewModel.IsBusy));
            busyLayout.Children.Add(new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true
            });
            Grid.SetRow(busyLayout, 0);
            mainGrid.Children.Add(busyLayout);

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)GetStaticResource("MainBackgroundColor")
            };
            scrollView.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsViewModel.IsNotBusy));

            var settingsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 16
            };
            settingsLayout.Children.Add(CreateNfcSection());
            settingsLayout.Children.Add(CreateBluetoothSection());
            settingsLayout.Children.Add(CreateEmailSection());
            settingsLayout.Children.Add(CreateLocationSection());

            scrollView.Content = settingsLayout;
            Grid.SetRow(scrollView, 0);
            mainGrid.Children.Add(scrollView);

            var logoLayout = new StackLayout
            {
                BackgroundColor = (Color)GetStaticResource("MainBackgroundColor")
            };
            logoLayout.Children.Add(new Image
            {
                Style = (Style)GetStaticResource("AppLogoStyle"),
                Source = "BelmetecGlog.png"
            });
            Grid.SetRow(logoLayout, 1);
            mainGrid.Children.Add(logoLayout);

            Content = mainGrid;
        }

        /// <summary>
        /// The base styles and colors referenced here are looked up before this dictionary is
        /// assigned to the page, so they come from the application resources. Keys added here
        /// cannot satisfy those lookups.
        /// </summary>
        private ResourceDictionary CreatePageResources()
        {
            var resources = new ResourceDictionary();
            // The named small size is computed once and shared by both label styles, so keys and
            // values render at the same size.
            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            // Key padding is 16 on the outer left edge and 4 on the inner right edge. The value
            // style mirrors this, so a key/value pair sits 4+4=8 apart in the middle.
            resources.Add("SettingKeyStackLayoutStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetStaticResource("MainBackgroundColor") },
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(16, 2, 4, 2) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) }
                }
            });

            resources.Add("SettingKeyLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill },
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap },
                    new Setter { Property = Label.FontSizeProperty, Value = smallFontSize },
                    new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("CommonDarkGrayColor") }
                }
            });

            resources.Add("SettingValueStackLayoutStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetStaticResource("MainBackgroundColor") },
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(4, 2, 16, 2) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) }
                }
            });

            resources.Add("SettingValueLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill },
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap },
                    new Setter { Property = Label.FontSizeProperty, Value = smallFontSize },
                    new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("CommonBlueColor") }
                }
            });

            // A 28x28 image with vertical margins of 6 needs 40 units, which fits inside the
            // 58-unit header row and its 58-wide icon column.
            resources.Add("SettingImageStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(2, 6) },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 28d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 28d }
                }
            });

            resources.Add("SettingImageButtonFrameStyle", new Style(typeof(Frame))
            {
                BasedOn = (Style)GetStaticResource("ImageButtonFrameStyle"),
                Setters =
                {
                    new Setter { Property = View.MarginProperty, Value = new Thickness(5) }
                }
            });

            // This style overrides only the size of the application-level ImageButtonStyle, giving
            // 34x34, which the 5-unit frame margin keeps within the 58-wide button column.
            resources.Add("SettingImageButtonStyle", new Style(typeof(ImageButton))
            {
                BasedOn = (Style)GetStaticResource("ImageButtonStyle"),
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 34d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 34d }
                }
            });

            return resources;
        }

        private View CreateNfcSection()
        {
            // The settings button is shown only when ShowNfcSettings is true, but the info text
            // below it is always present.
            var nfcButtonFrame = CreateButtonFrame("ButtonSettings.png", nameof(SettingsViewModel.OpenNfcSettingsCommand));
            nfcButtonFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsViewModel.ShowNfcSettings));

            var nfcInfoLabel = CreateSmallLabel();
            nfcInfoLabel.SetBinding(Label.TextProperty, nameof(SettingsViewModel.SettingsNfcInfo));

            var nfcSection = CreateSectionLayout();
            nfcSection.Children.Add(CreateSectionHeader("NfcBlack.png", Strings.Nfc, nfcButtonFrame));
            nfcSection.Children.Add(CreateInfoLayout(nfcInfoLabel));
            return nfcSection;
        }

        private View CreateBluetoothSection()
        {
            var bluetoothButtonFrame = CreateButtonFrame("ButtonSettings.png", nameof(SettingsViewModel.OpenBluetoothSettingsCommand));
            bluetoothButtonFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsViewModel.ShowBluetoothSettings));

            var bluetoothInfoLabel = CreateSmallLabel();
            bluetoothInfoLabel.SetBinding(Label.TextProperty, nameof(SettingsViewModel.SettingsBluetoothInfo));

            var bluetoothSection = CreateSectionLayout();
            bluetoothSection.Children.Add(CreateSectionHeader("BluetoothBlack.png", Strings.Ble, bluetoothButtonFrame));
            bluetoothSection.Children.Add(CreateInfoLayout(bluetoothInfoLabel));
            return bluetoothSection;
        }

        private View CreateEmailSection()
        {
            // Unlike the other sections, the edit button has no visibility binding, and the info
            // text is a fixed localized string rather than a bound value.
            var emailButtonFrame = CreateButtonFrame("ButtonEdit.png", nameof(SettingsViewModel.EditEmailAddressesCommand));

            var emailInfoLabel = CreateSmallLabel();
            emailInfoLabel.Text = Strings.SettingsEmailInfo;

            var emailGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                ColumnSpacing = 0
            };
            // With a 2:3 star split, a 300-wide grid gives the key column 120 and the address
            // column 180.
            emailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            emailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            var keyLayout = new StackLayout
            {
                Style = (Style)GetStaticResource("SettingKeyStackLayoutStyle")
            };
            keyLayout.Children.Add(new Label
            {
                Text = Strings.EmailLabel,
                Style = (Style)GetStaticResource("SettingKeyLabelStyle")
            });
            Grid.SetColumn(keyLayout, 0);
            emailGrid.Children.Add(keyLayout);

            var valueLayout = new StackLayout
            {
                Style = (Style)GetStaticResource("SettingValueStackLayoutStyle")
            };
            var emailAddressesLabel = new Label
            {
                Style = (Style)GetStaticResource("SettingValueLabelStyle")
            };
            // The bound EmailAddresses value word-wraps through SettingValueLabelStyle, so long
            // address lists grow the row vertically instead of being cut off.
            emailAddressesLabel.SetBinding(Label.TextProperty, nameof(SettingsViewModel.EmailAddresses));
            valueLayout.Children.Add(emailAddressesLabel);
            Grid.SetColumn(valueLayout, 1);
            emailGrid.Children.Add(valueLayout);

            var emailSection = CreateSectionLayout();
            emailSection.Children.Add(CreateSectionHeader("SendBlack.png", Strings.SettingsEmail, emailButtonFrame));
            emailSection.Children.Add(CreateInfoLayout(emailInfoLabel));
            emailSection.Children.Add(emailGrid);
            return emailSection;
        }

        private View CreateLocationSection()
        {
            var locationButtonFrame = CreateButtonFrame("ButtonSettings.png", nameof(SettingsViewModel.OpenAppSettingsCommand));
            locationButtonFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsViewModel.IsOpenAppSettingsVisible));

            var locationInfoLabel = CreateSmallLabel();
            locationInfoLabel.SetBinding(Label.TextProperty, nameof(SettingsViewModel.LocationPermissionStatusMessage));

            var locationSection = CreateSectionLayout();
            // Here the whole section's visibility is bound, while the inner button frame has its
            // own separate binding to IsOpenAppSettingsVisible.
            locationSection.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsViewModel.ShowLocationSettings));
            locationSection.Children.Add(CreateSectionHeader("LocationBlack.png", Strings.SettingsLocation, locationButtonFrame));
            locationSection.Children.Add(CreateInfoLayout(locationInfoLabel));
            return locationSection;
        }

        private static StackLayout CreateSectionLayout()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
        }

        /// <summary>
        /// The two fixed 58-wide side columns keep the title column centered. On a 360-wide screen
        /// the columns are 58, 244 and 58. The caller's frame goes in the right column, so each
        /// section decides its own button and visibility.
        /// </summary>
        private Grid CreateSectionHeader(string imageSource, string title, Frame buttonFrame)
        {
            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                ColumnSpacing = 0,
                HeightRequest = 58,
                BackgroundColor = (Color)GetStaticResource("DividerColor")
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(58) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(58) });

            var image = new Image
            {
                Style = (Style)GetStaticResource("SettingImageStyle"),
                Source = imageSource
            };
            Grid.SetColumn(image, 0);
            headerGrid.Children.Add(image);

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 0),
                VerticalTextAlignment = TextAlignment.Center,
                Text = title,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            Grid.SetColumn(titleLabel, 1);
            headerGrid.Children.Add(titleLabel);

            Grid.SetColumn(buttonFrame, 2);
            headerGrid.Children.Add(buttonFrame);

            return headerGrid;
        }

        private Frame CreateButtonFrame(string imageSource, string commandPath)
        {
            var button = new ImageButton
            {
                Style = (Style)GetStaticResource("SettingImageButtonStyle"),
                Source = imageSource
            };
            // The command is bound by path name and resolves against the BindingContext that the
            // button inherits from the page, so commandPath must name a property on
            // SettingsViewModel.
            button.SetBinding(ImageButton.CommandProperty, commandPath);

            return new Frame
            {
                Style = (Style)GetStaticResource("SettingImageButtonFrameStyle"),
                Content = button
            };
        }

        private static Label CreateSmallLabel()
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
        }

        private static StackLayout CreateInfoLayout(View content)
        {
            var infoLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(16, 4)
            };
            infoLayout.Children.Add(content);
            return infoLayout;
        }

        /// <summary>
        /// A page-local key wins over an application key with the same name. If neither dictionary
        /// has the key, the application dictionary's indexer throws, and callers also cast the
        /// result, so a wrong key or type fails during page construction.
        /// </summary>
        private object GetStaticResource(string key)
        {
            // The null check covers the case where the page dictionary has not yet been set.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
