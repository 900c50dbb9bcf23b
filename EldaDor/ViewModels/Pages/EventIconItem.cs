/*
 * Immutable row data for an event icon: the image for its button, the command run when it is
 * tapped, and the event count held as a string.
 */
using Xamarin.Forms;

#nullable disable

namespace EldaDor.ViewModels.Pages
{
    public class EventIconItem
    {
        public ImageSource ButtonFileImageSource { get; }
        public Command ShowEventsCommand { get; }
        public string LogEventsCount { get; }

        public EventIconItem(ImageSource buttonFileImageSource, Command showEventsCommand, string logEventsCount)
        {
            ButtonFileImageSource = buttonFileImageSource;
            ShowEventsCommand = showEventsCommand;
            LogEventsCount = logEventsCount;
        }
    }
}
