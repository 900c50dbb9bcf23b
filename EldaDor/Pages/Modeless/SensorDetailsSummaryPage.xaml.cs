/*
 * Builds the summary tab in code instead of XAML. InitializeComponent stacks a busy spinner over a
 * scroll view and fills the scroll view with a status bar, event icons, the sensor identifier and
 * two lists of key/value rows. Every binding names only a property path, so it resolves against
 * whatever binding context the page inherits. Three resource helpers differ on a missing key:
 * GetStaticResource throws KeyNotFoundException, FindStyle returns null, and FindStaticResource
 * lets the application dictionary's indexer throw.
 */
using System;
using System.Collections.Generic;
using EldaDor.ViewModels.Pages;
using Logging;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace EldaDor.Pages.Modeless;

public partial class SensorDetailsSummaryPage : ContentPage
{
    public SensorDetailsSummaryPage()
    {
        try
        {
            // If building the page throws, the error is logged and the page is still constructed,
            // possibly partly initialised.
            InitializeComponent();
        }
        catch (Exception ex)
        {
            // Swallowing here keeps navigation from crashing.
            this.LogError(ex);
        }
    }

    /// <summary>
    /// Title and icon are set before the first resource lookup and Content only at the end, so a
    /// missing key here leaves a titled tab with no content once the constructor's catch has logged
    /// it.
    /// </summary>
    private void InitializeComponent()
    {
        Title = Language.Strings.Summary;
        IconImageSource = "TabIconSummary.png";
        Style = (Style)GetStaticResource("ContentPageStyle");

        var outerLayout = new StackLayout
        {
            Style = (Style)GetStaticResource("TabContentOuterStackLayoutStyle")
        };

        var busyLayout = new StackLayout
        {
            Style = (Style)GetStaticResource("ContentInnerStackLayoutStyle")
        };
        busyLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
        busyLayout.Children.Add(new ActivityIndicator
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            IsRunning = true
        });
        outerLayout.Children.Add(busyLayout);

        var scrollView = new ScrollView
        {
            Orientation = ScrollOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = (Color)GetStaticResource("MainBackgroundColor")
        };
        scrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotBusy"));

        var contentLayout = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0d
        };
        contentLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasValidData"));

        var doubleTapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
        doubleTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DoubleTapCommand"));
        contentLayout.GestureRecognizers.Add(doubleTapGesture);

        // Status bar with location and cloud state
        var statusLayout = new StackLayout
        {
            BackgroundColor = (Color)GetStaticResource("DividerColor"),
            Padding = new Thickness(10d),
            Margin = new Thickness(0d, 0d, 0d, 8d)
        };

        var statusLabelStyle = new Style(typeof(Label));
        statusLabelStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 24d });
        statusLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        statusLabelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
        statusLabelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
        statusLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
        statusLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("CommonBlueColor") });
        statusLayout.Resources.Add("StatusLabelStyle", statusLabelStyle);

        var statusPathStyle = new Style(typeof(Path));
        statusPathStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        statusPathStyle.Setters.Add(new Setter { Property = Shape.StrokeThicknessProperty, Value = 0d });
        statusPathStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 24d });
        statusPathStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 24d });
        statusPathStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d, 0d, 10d, 0d) });
        statusPathStyle.Setters.Add(new Setter { Property = Shape.FillProperty, Value = GetStaticResource("CommonBlueColor") });
        statusLayout.Resources.Add("StatusPathStyle", statusPathStyle);

        var geoLocationLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
        geoLocationLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowGeoLocationStatus"));
        geoLocationLayout.Children.Add(CreateStatusPath(statusPathStyle, "ShowIsSearchingGeolocation",
            "M 12,1 C 7.59,1 4,4.59 4,9 c 0,5.57 6.96,13.34 7.26,13.67 L 12,23.5 12.74,22.67 C 13.04,22.34 20,14.57 20,9 20,4.59 16.41,1 12,1 m 0,19.47 C 9.82,17.86 6,12.54 6,9 a 6,6 0 0 1 6,-6 6,6 0 0 1 6,6 c 0,3.83 -4.25,9.36 -6,11.47 M 11.13,14 h 1.75 v 1.75 H 11.13 M 12,5 A 3.5,3.5 0 0 0 8.5,8.5 h 1.75 A 1.75,1.75 0 0 1 12,6.75 1.75,1.75 0 0 1 13.75,8.5 c 0,1.76 -2.62,1.54 -2.62,4.38 h 1.75 c 0,-1.97 2.62,-2.19 2.62,-4.38 A 3.5,3.5 0 0 0 12,5 Z"));
        geoLocationLayout.Children.Add(CreateStatusPath(statusPathStyle, "ShowGeoLocationNotAvailable",
            "M12 2C15.9 2 19 5.1 19 9C19 14.2 12 22 12 22S5 14.2 5 9C5 5.1 8.1 2 12 2M11 6V12H13V6H11M11 14V16H13V14H11Z"));
        geoLocationLayout.Children.Add(CreateStatusPath(statusPathStyle, "ShowGeoLocationAvailable",
            "M12,2C15.86,2 19,5.14 19,9C19,14.25 12,22 12,22C12,22 5,14.25 5,9C5,5.14 8.14,2 12,2M10.47,14L17,7.41L15.6,6L10.47,11.18L8.4,9.09L7,10.5L10.47,14Z"));
        var geoLocationLabel = new Label { Style = statusLabelStyle };
        geoLocationLabel.SetBinding(Label.TextProperty, new Binding("GeoLocationText"));
        geoLocationLayout.Children.Add(geoLocationLabel);
        statusLayout.Children.Add(geoLocationLayout);

        var cloudLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
        cloudLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("WithCloudConnection"));
        cloudLayout.Children.Add(CreateStatusPath(statusPathStyle, "ShowCloudUploading",
            "M 7.9250341,9.6933236 C 6.5942004,11.335196 6.723587,13.657402 8.2207749,15.126923 8.9970946,15.870755 10.059913,16.32431 11.159699,16.32431 v 1.687228 l 2.615458,-2.558055 -2.615458,-2.567126 v 1.62373 c -0.609965,0 -1.2014468,-0.235849 -1.6358161,-0.662192 C 8.7475632,13.085922 8.6274185,11.888534 9.237384,10.990493 L 7.9250341,9.6933236 m 1.5433974,-0.6531205 1.3400755,1.3153119 1.275382,1.242743 V 9.9745282 c 0.609966,0 1.201447,0.2358488 1.635817,0.6621918 0.776319,0.761974 0.896464,1.959361 0.286499,2.857402 l 1.31235,1.29717 C 16.649388,13.149419 16.520002,10.827213 15.022814,9.3576922 14.246494,8.6138606 13.183676,8.1603047 12.083889,8.1603047 V 6.4730769 Z M 12.083333,3.75 C 9.2197788,3.75 6.7400802,5.3214583 5.3729968,7.6262019 2.3771335,8.1869133 0.08333328,10.758948 0.08333328,13.903846 c 0,3.557676 2.90386282,6.461539 6.46153842,6.461539 H 18.544872 c 3.047874,0 5.538461,-2.490588 5.538461,-5.538462 0,-2.691137 -1.975524,-4.850445 -4.532451,-5.3347356 C 18.618507,6.193676 15.662809,3.75 12.083333,3.75 Z m 0,1.8461538 c 2.92213,0 5.335172,2.0697508 5.879207,4.8299282 l 0.137019,0.69411 0.704928,0.04867 c 1.930462,0.133651 3.432692,1.69899 3.432692,3.658057 0,2.050139 -1.642168,3.692308 -3.692307,3.692308 H 6.5448717 c -2.55994,0 -4.6153846,-2.055445 -4.6153846,-4.615385 0,-2.386289 1.796532,-4.3367295 4.1123798,-4.5829326 L 6.5340544,9.2686297 6.7630207,8.8287259 C 7.7625919,6.9095492 9.7648557,5.5961538 12.083333,5.5961538 Z"));
        cloudLayout.Children.Add(CreateStatusPath(statusPathStyle, "ShowCloudUploadDone",
            "M10,17L6.5,13.5L7.91,12.08L10,14.17L15.18,9L16.59,10.41M19.35,10.03C18.67,6.59 15.64,4 12,4C9.11,4 6.6,5.64 5.35,8.03C2.34,8.36 0,10.9 0,14A6,6 0 0,0 6,20H19A5,5 0 0,0 24,15C24,12.36 21.95,10.22 19.35,10.03Z"));
        var cloudStatusLabel = new Label { Style = statusLabelStyle };
        cloudStatusLabel.SetBinding(Label.TextProperty, new Binding("CloudStatusText"));
        cloudLayout.Children.Add(cloudStatusLabel);
        statusLayout.Children.Add(cloudLayout);

        contentLayout.Children.Add(statusLayout);

        // Event status
        var eventStatusLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(16d),
            HorizontalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.WordWrap
        };
        eventStatusLabel.SetBinding(Label.TextProperty, new Binding("SensorDetails.EventStatusText"));
        eventStatusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowEventStatus"));
        contentLayout.Children.Add(eventStatusLabel);

        var eventIconsLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(8d, 8d, 8d, 16d)
        };
        eventIconsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowEventStatus"));

        var noEventsImage = new Image();
        noEventsImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("SensorDetails.HasNoEvents"));
        noEventsImage.Style = (Style)GetStaticResource("LargeImageStyle");
        noEventsImage.Source = "EventOkGreenXl.png";
        eventIconsLayout.Children.Add(noEventsImage);

        var eventIconItemsLayout = new StackLayout
        {
            Spacing = 0d,
            Orientation = StackOrientation.Horizontal
        };
        eventIconItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("EventIconItems"));
        BindableLayout.SetItemTemplate(eventIconItemsLayout, CreateEventIconTemplate());
        eventIconsLayout.Children.Add(eventIconItemsLayout);
        contentLayout.Children.Add(eventIconsLayout);

        // Sensor identifier
        var guidLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0d, 0d, 0d, 16d),
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = (Color)GetStaticResource("CommonLightGrayColor"),
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
        };
        guidLabel.SetBinding(Label.TextProperty, new Binding("SensorDetails.GuidD"));
        guidLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowGuid"));
        guidLabel.FontFamily = (string)new OnPlatform<string>
        {
            Platforms =
            {
                new On { Platform = new List<string> { "iOS" }, Value = "Courier New" },
                new On { Platform = new List<string> { "Android" }, Value = "monospace" }
            }
        };
        contentLayout.Children.Add(guidLabel);

        // Status items
        var statusHeaderLayout = new StackLayout
        {
            BackgroundColor = (Color)GetStaticResource("DividerColor")
        };
        statusHeaderLayout.Children.Add(new Label
        {
            Text = Language.Strings.Status,
            Style = (Style)GetStaticResource("ResultHeaderLabelStyle")
        });
        contentLayout.Children.Add(statusHeaderLayout);

        var statusItemsLayout = CreateSummaryItemsLayout("SummaryStatusItems");
        BindableLayout.SetItemTemplate(statusItemsLayout, new DataTemplate(LoadSummaryItemTemplate));
        contentLayout.Children.Add(statusItemsLayout);

        // Settings items
        var settingsHeaderLayout = new StackLayout
        {
            BackgroundColor = (Color)GetStaticResource("DividerColor")
        };
        settingsHeaderLayout.Children.Add(new Label
        {
            Text = Language.Strings.Settings,
            Style = (Style)GetStaticResource("ResultHeaderLabelStyle")
        });
        contentLayout.Children.Add(settingsHeaderLayout);

        var settingsItemsLayout = CreateSummaryItemsLayout("SummarySettingsItems");
        BindableLayout.SetItemTemplate(settingsItemsLayout, new DataTemplate(LoadSummaryItemTemplate));
        contentLayout.Children.Add(settingsItemsLayout);

        scrollView.Content = contentLayout;
        outerLayout.Children.Add(scrollView);
        Content = outerLayout;
    }

    private static Path CreateStatusPath(Style style, string isVisiblePath, string data)
    {
        var path = new Path { Style = style };
        // Each icon follows its own flag, so within one status row the icons are shown or hidden
        // independently of each other and of the label beside them.
        path.SetBinding(VisualElement.IsVisibleProperty, new Binding(isVisiblePath));
        // The path string is parsed once, when the page is built; malformed path data fails
        // here rather than at render time.
        path.Data = (Geometry)new PathGeometryConverter().ConvertFromInvariantString(data);
        return path;
    }

    /// <summary>
    /// Item rows sit flush because spacing is zero; the 8-unit bottom margin separates each
    /// list from the next header.
    /// </summary>
    private static StackLayout CreateSummaryItemsLayout(string itemsSourcePath)
    {
        var layout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(0d, 0d, 0d, 8d),
            Spacing = 0d,
            Orientation = StackOrientation.Vertical
        };
        // Only the path differs between the two lists, so SummaryStatusItems and
        // SummarySettingsItems each drive their own layout while sharing one row template.
        layout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(itemsSourcePath));
        return layout;
    }

    /// <summary>
    /// Looks a key up in the page's own resources first, then in the application's, so a
    /// page-level entry overrides an app-wide one. A key found in neither throws instead of
    /// returning null.
    /// </summary>
    private object GetStaticResource(string key)
    {
        object value;
        if (Resources.TryGetValue(key, out value))
        {
            return value;
        }
        // The null check lets the lookup run with no current application; it then falls through to
        // the throw below.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }

    private DataTemplate CreateEventIconTemplate()
    {
        // The factory runs once per item, so each event type gets its own button, frame and
        // label.
        return new DataTemplate(() =>
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            // The fixed 80 by 80 size applies even when FindStyle returns null, so icon buttons
            // keep one size whether or not the style exists.
            var imageButton = new ImageButton
            {
                Style = FindStyle("ImageButtonStyle"),
                HeightRequest = 80d,
                WidthRequest = 80d
            };
            // The bindings use the item's property names, so every item bound to this template
            // needs these members.
            imageButton.SetBinding(ImageButton.SourceProperty, nameof(EventIconItem.ButtonFileImageSource));
            imageButton.SetBinding(ImageButton.CommandProperty, nameof(EventIconItem.ShowEventsCommand));

            // A margin of -2 makes the frame extend 2 units past its slot on every side of the
            // button.
            var frame = new Frame
            {
                Style = FindStyle("ImageButtonFrameStyle"),
                Margin = new Thickness(-2d),
                Content = imageButton
            };
            layout.Children.Add(frame);

            // The vertical stack puts this count under its button, so each event type shows its
            // icon with the number of logged events below it.
            var countLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d),
                HorizontalTextAlignment = TextAlignment.Center
            };
            countLabel.SetBinding(Label.TextProperty, nameof(EventIconItem.LogEventsCount));
            layout.Children.Add(countLabel);

            return layout;
        });
    }

    private Style FindStyle(string key)
    {
        // Page resources are searched first, so a page-level style overrides an
        // application-wide one with the same key.
        if (Resources != null && Resources.TryGetValue(key, out object value))
        {
            return value as Style;
        }
        // The null-conditional access keeps a missing application or dictionary from throwing and
        // leads to the null result.
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value as Style;
        }
        // A key found nowhere, or bound to something that is not a Style, yields null, which
        // leaves the view with its default look.
        return null;
    }

    /// <summary>
    /// Builds one summary row; a fresh tree is needed per item, and children bind to
    /// SummaryItem.Key and Value through the inherited binding context.
    /// </summary>
    private object LoadSummaryItemTemplate()
    {
        // The one-pixel bottom padding lets the grid's divider colour show as a line under the
        // row.
        var rowGrid = new Grid
        {
            Padding = new Thickness(0d, 0d, 0d, 1d),
            BackgroundColor = (Color)FindStaticResource("DividerColor")
        };
        // Two star columns share the row width equally: key on the left half, value on the right.
        rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        var keyBackground = new StackLayout
        {
            Style = (Style)FindStaticResource("ResultKeyStackLayoutStyle")
        };
        Grid.SetColumn(keyBackground, 0);
        // Spans both columns so the key background is drawn behind the whole row, under the
        // labels added after it.
        Grid.SetColumnSpan(keyBackground, 2);
        rowGrid.Children.Add(keyBackground);

        var keyLabel = new Label
        {
            Style = (Style)FindStaticResource("ResultKeyLabelStyle")
        };
        Grid.SetColumn(keyLabel, 0);
        keyLabel.SetBinding(Label.TextProperty, nameof(SummaryItem.Key));
        rowGrid.Children.Add(keyLabel);

        var valueLabel = new Label
        {
            Style = (Style)FindStaticResource("ResultValueLabelStyle")
        };
        Grid.SetColumn(valueLabel, 1);
        valueLabel.SetBinding(Label.TextProperty, nameof(SummaryItem.Value));
        // Binding the text colour per item lets each row colour its own value; the key label has
        // no such binding and takes its colour from its style.
        valueLabel.SetBinding(Label.TextColorProperty, nameof(SummaryItem.ValueColor));
        rowGrid.Children.Add(valueLabel);

        return rowGrid;
    }

    /// <summary>
    /// Page resources take precedence; otherwise the application dictionary's indexer is used,
    /// which throws on a missing key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        // Unlike FindStyle, there is no fallback here, so a missing row style stops that row from
        // being built.
        return Application.Current.Resources[key];
    }
}
