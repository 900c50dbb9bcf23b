/*
 * Shows a header with an icon and four text values (current, average, maximum and a timestamp) in
 * a Xamarin.Forms content view. Each value is a bindable property, and its static change callback
 * casts the bindable object to this control and copies the new string into the matching element
 * named in the XAML. Bindings or the private setters store values through SetValue, which triggers
 * those callbacks.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastUsageData : ContentView
    {
        /// <summary>
        /// Each registration has a null default and one-way binding and names a static callback.
        /// Callbacks run only when the stored value changes, so until a value is set the elements
        /// show whatever the XAML gives them.
        /// </summary>
        public static BindableProperty HeaderTextProperty = BindableProperty.Create("HeaderLabelText", typeof(string), typeof(ContentView), null, BindingMode.OneWay, null, HandleHeaderTextPropertyChanged);
        public static readonly BindableProperty HeaderImageProperty = BindableProperty.Create("HeaderImage", typeof(string), typeof(ContentView), null, BindingMode.OneWay, null, HandleHeaderImagePropertyChanged);

        public static BindableProperty CurrentProperty = BindableProperty.Create("CurrentValueText", typeof(string), typeof(ContentView), null, BindingMode.OneWay, null, HandleCurrentPropertyChanged);
        public static BindableProperty AverageProperty = BindableProperty.Create("AverageValueText", typeof(string), typeof(ContentView), null, BindingMode.OneWay, null, HandleAveragePropertyChanged);
        public static BindableProperty MaximumProperty = BindableProperty.Create("MaxValueText", typeof(string), typeof(ContentView), null, BindingMode.OneWay, null, HandleMaximumPropertyChanged);
        public static BindableProperty MeasuredOnProperty = BindableProperty.Create("TimestampText", typeof(string), typeof(ContentView), null, BindingMode.OneWay, null, HandleTimestampPropertyChanged);

        public LastUsageData()
        {
            // Builds the named elements the callbacks write to, so it must stay first; a value
            // pushed before it would reach unassigned fields.
            InitializeComponent();
        }

        /// <summary>
        /// These setters are private and only forward to SetValue, so the change callback updates
        /// the label the same way as a binding.
        /// </summary>
        string HeaderLabelText {
            set {
                SetValue(HeaderTextProperty, value);
            }
        }
        /// <summary>
        /// Setting null passes null to Text, which blanks the label.
        /// </summary>
        static void HandleHeaderTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastUsageData)bindable;
            if (control != null)
                control.HeaderLabel.Text = (string)newValue;
        }
        string HeaderImage
        {
            set
            {
                SetValue(HeaderImageProperty, value);
            }
        }
        /// <summary>
        /// The string reaches Source through the implicit string-to-ImageSource conversion, so it
        /// can be a file name or a URI.
        /// </summary>
        static void HandleHeaderImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastUsageData)bindable;
            if (control != null)
                control.HeaderIcon.Source = (string)newValue;
        }

        string CurrentValueText {
            set {
                SetValue(CurrentProperty, value);
            }
        }
        static void HandleCurrentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastUsageData)bindable;
            if (control != null)
                control.CurrentLabel.Text = (string)newValue;
        }
        string AverageValueText {
            set {
                SetValue(AverageProperty, value);
            }
        }
        static void HandleAveragePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastUsageData)bindable;
            if (control != null)
                control.AverageLabel.Text = (string)newValue;
        }
        string MaxValueText {
            set {
                SetValue(MaximumProperty, value);
            }
        }
        static void HandleMaximumPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastUsageData)bindable;
            if (control != null)
                control.MaximumLabel.Text = (string)newValue;
        }
        string TimestampText {
            set {
                SetValue(MeasuredOnProperty, value);
            }
        }
        /// <summary>
        /// The timestamp arrives as already formatted text and is shown as is, with no date parsing
        /// here.
        /// </summary>
        static void HandleTimestampPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastUsageData)bindable;
            if (control != null)
                control.TimestampLabel.Text = (string)newValue;
        }
    }
}
