using Xamarin.Forms;

namespace EldaDor
{
    // We have to access to the inherit TabbedPage because we don't have access to the renderer.
    public class BottomTabbedPage : TabbedPage
    {
        /// <summary>
        /// The constructor adds nothing; the class exists so this page is a distinct type from a
        /// plain TabbedPage.
        /// </summary>
        public BottomTabbedPage()
        {
        }
    }
}
