/*
 * Shows a header text, header image, average, maximum and timestamp, each exposed as a one-way
 * string bindable property. When a value changes, the property's static callback checks that the
 * object is an OperationData and copies the new string into the matching element named in the
 * XAML. The private setters forward to SetValue, so assignments made in code reach the labels
 * through the same callbacks as bindings do. Callbacks fire only when the value changes, so the
 * XAML shows its own initial content until the first change.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OperationData : ContentView
	{
		/// <summary>
		/// The registered name comes from the setter via nameof, so it is HeaderLabelText, while
		/// the field is HeaderTextProperty.
		/// </summary>
		public static BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderLabelText), typeof(string), typeof(ContentView),
			defaultBindingMode: BindingMode.OneWay, propertyChanged: HandleHeaderTextPropertyChanged);

		public static readonly BindableProperty HeaderImageProperty = BindableProperty.Create(nameof(HeaderImage), typeof(string), typeof(ContentView),
			defaultBindingMode: BindingMode.OneWay, propertyChanged: HandleHeaderImagePropertyChanged);

		public static BindableProperty AverageProperty = BindableProperty.Create(nameof(AverageValueText), typeof(string), typeof(ContentView),
			defaultBindingMode: BindingMode.OneWay, propertyChanged: HandleAveragePropertyChanged);

		public static BindableProperty MaximumProperty = BindableProperty.Create(nameof(MaxValueText), typeof(string), typeof(ContentView),
			defaultBindingMode: BindingMode.OneWay, propertyChanged: HandleMaximumPropertyChanged);

		public static BindableProperty MeasuredOnProperty = BindableProperty.Create(nameof(TimestampText), typeof(string), typeof(ContentView),
			defaultBindingMode: BindingMode.OneWay, propertyChanged: HandleTimestampPropertyChanged);

		public OperationData()
		{
			// Creates the named elements that every change callback writes to.
			InitializeComponent();
		}

		private string HeaderLabelText
		{
			set
			{
				SetValue(HeaderTextProperty, value);
			}
		}

		static void HandleHeaderTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var customControl = bindable as OperationData;
			// The as-cast yields null for any other bindable, so nothing is written in that case.
			if (customControl != null)
			{
				// A null new value casts to a null string and clears the label.
				customControl.HeaderLabel.Text = (string)newValue;
			}
		}

		private string HeaderImage
		{
			set
			{
				SetValue(HeaderImageProperty, value);
			}
		}

		static void HandleHeaderImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var customControl = bindable as OperationData;
			if (customControl != null)
			{
				// The string becomes an ImageSource through Xamarin.Forms' implicit conversion
				// from string.
				customControl.HeaderIcon.Source = (string)newValue;
			}
		}

		private string AverageValueText
		{
			set
			{
				SetValue(AverageProperty, value);
			}
		}

		static void HandleAveragePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var customControl = bindable as OperationData;
			if (customControl != null)
			{
				customControl.AverageLabel.Text = (string)newValue;
			}
		}

		private string MaxValueText
		{
			set
			{
				SetValue(MaximumProperty, value);
			}
		}

		static void HandleMaximumPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var customControl = bindable as OperationData;
			if (customControl != null)
			{
				customControl.MaximumLabel.Text = (string)newValue;
			}
		}

		private string TimestampText
		{
			set
			{
				SetValue(MeasuredOnProperty, value);
			}
		}

		static void HandleTimestampPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var customControl = bindable as OperationData;
			if (customControl != null)
			{
				// Text is shown as given, with no date formatting.
				customControl.TimestampLabel.Text = (string)newValue;
			}
		}
	}
}
