/*
 * Fades the popup background through the base class and slides the content vertically between the
 * offset GetTopOffset returns and its resting TranslationY. Preparing hides the page and records
 * the resting value. Appearing moves the content to the offset, shows the page, and animates back
 * to the recorded value while the base fade runs. Disappearing records the current value and
 * animates to the offset. Disposing restores that value and makes the page visible again.
 */
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EldaDor.Pages.Popup
{
    public class SlideUpAnimation : Rg.Plugins.Popup.Animations.Base.FadeBackgroundAnimation
    {
        /// <summary>
        /// Resting vertical translation shared across calls. It is written in Preparing and
        /// Disappearing and read in Appearing and Disposing.
        /// </summary>
        double _defaultTranslationY;

        public SlideUpAnimation() : base()
        {
            DurationIn = DurationOut = 500;

            EasingIn = Easing.CubicOut;
            EasingOut = Easing.CubicIn;
        }

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);

            // Hidden so the content is not seen at its resting spot before Appearing moves it to
            // the offset.
            page.IsVisible = false;

            if (content == null) return;
            _defaultTranslationY = content.TranslationY;
        }

        public override void Disposing(View content, PopupPage page)
        {
            base.Disposing(content, page);
            page.IsVisible = true;
            if (content == null) return;
           content.TranslationY = _defaultTranslationY;
        }

        public async override Task Appearing(View content, PopupPage page)
        {
            var tasks = new List<Task>{ base.Appearing(content, page) };
            if (content != null)
            {
                var offset = GetTopOffset(content, page);
                content.TranslationY = offset;
                tasks.Add(content.TranslateTo(content.TranslationX, _defaultTranslationY, DurationIn, EasingIn));
            }
            // Shown only after TranslationY is set to the offset, so the first visible frame
            // already has the content displaced.
            page.IsVisible = true;
            await Task.WhenAll(tasks);
        }

        public async override Task Disappearing(View content, PopupPage page)
        {
            var tasks = new List<Task>{ base.Disappearing(content, page) };
            if (content != null)
            {
                _defaultTranslationY = content.TranslationY;

                var offset = GetTopOffset(content, page);
                tasks.Add(content.TranslateTo(content.TranslationX, offset, DurationOut, EasingOut));
            }
            await Task.WhenAll(tasks);
        }
    }
}
