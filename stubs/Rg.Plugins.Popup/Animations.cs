// Stands in for Rg.Plugins.Popup's IPopupAnimation and the base classes BaseAnimation and FadeBackgroundAnimation.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);

        void Disposing(View content, PopupPage page);

        Task Appearing(View content, PopupPage page);

        Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    using Rg.Plugins.Popup.Contracts;

    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;

        public abstract void Preparing(View content, PopupPage page);

        public abstract void Disposing(View content, PopupPage page);

        public abstract Task Appearing(View content, PopupPage page);

        public abstract Task Disappearing(View content, PopupPage page);

        /// <summary>An offset that puts the content just below the page.</summary>
        protected virtual int GetTopOffset(View content, Page page) => (int)(content.Height + page.Height) / 2;
    }

    /// <summary>The page's background colour is hidden while the popup is out and shown while it is in.</summary>
    public abstract class FadeBackgroundAnimation : BaseAnimation
    {
        private Color _backgroundColor;

        public override void Preparing(View content, PopupPage page)
        {
            _backgroundColor = page.BackgroundColor;
            page.BackgroundColor = Color.Transparent;
        }

        public override void Disposing(View content, PopupPage page) => page.BackgroundColor = _backgroundColor;

        /// <summary>
        /// Restores the saved colour at once and ignores DurationIn and EasingIn, whereas the
        /// library fades the colour in over DurationIn.
        /// </summary>
        public override Task Appearing(View content, PopupPage page)
        {
            page.BackgroundColor = _backgroundColor;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Hides the colour at once and ignores DurationOut and EasingOut, whereas the library
        /// fades it out over DurationOut.
        /// </summary>
        public override Task Disappearing(View content, PopupPage page)
        {
            _backgroundColor = page.BackgroundColor;
            page.BackgroundColor = Color.Transparent;
            return Task.CompletedTask;
        }
    }
}
