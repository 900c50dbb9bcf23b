/*
 * An Image with a tap gesture whose command is bound to the image's own TappedCommand property.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace EldaDor.Controls
{
    /// <summary>
    /// An image that runs its command when tapped.
    /// </summary>
    public class ImageButton : Image
    {
        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(ImageButton));

        public ImageButton()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The binding's source is the image itself, so a TappedCommand set later, even by a
            // binding, reaches the recognizer without rewiring.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(TappedCommand), source: this));
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }
    }
}
