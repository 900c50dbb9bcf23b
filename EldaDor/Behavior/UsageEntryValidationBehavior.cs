/*
 * Sets its bindable IsValid on each text change of the attached Entry, counting UTF-8 bytes rather
 * than characters.
 */
using System.Text;
using Xamarin.Forms;

namespace EldaDor.Behavior
{
    /// <summary>
    /// The usage text is valid while it fits into the sensor's customer text (48 bytes of UTF-8).
    /// </summary>
    public class UsageEntryValidationBehavior : BehaviorBase<Entry>
    {
        public const int MaxLength = 48;

        /// <summary>
        /// TwoWay, so a bound view-model property receives the result; the default true leaves an
        /// untouched entry valid.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(UsageEntryValidationBehavior), true, BindingMode.TwoWay);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, 48 ASCII letters pass, while 25 umlauts at 2 bytes each (50 bytes)
            // fail. Null text counts as 0 bytes.
            IsValid = Encoding.UTF8.GetByteCount(e.NewTextValue ?? string.Empty) <= MaxLength;
        }
    }
}
