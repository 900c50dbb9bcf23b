/*
 * Renders every TabbedPage with the standard tab renderer, then shrinks the text of the bottom
 * navigation labels. It listens to the page's children collection and applies the sizes again
 * whenever tabs are added or removed. It unsubscribes when the element is replaced or the renderer
 * is disposed. The resize walks a fixed native view hierarchy and stops silently when any level
 * has a different shape.
 */
using Android.Widget;
using EldaDor.Droid.Renderers;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Internal;
using System;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using RelativeLayout = Android.Widget.RelativeLayout;

[assembly: ExportRenderer(typeof(TabbedPage),typeof(BottomTabbedPageRenderer))]
namespace EldaDor.Droid.Renderers
{
    public class BottomTabbedPageRenderer : TabbedPageRenderer
    {
        private bool _disposed = false;
        private TabbedPage _tabbedPage;
        public BottomTabbedPageRenderer(Android.Content.Context context) : base(context) { }

        void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            ChangeFontSize();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> eventArgs)
        {
            base.OnElementChanged(eventArgs);

            // Detaching from the old page stops its collection from calling into this renderer
            // after the element has changed.
            if (eventArgs.OldElement != null)
            {
                ((IPageController)eventArgs.OldElement).InternalChildren.CollectionChanged -= OnChildrenCollectionChanged;
            }

            if (eventArgs.NewElement != null)
            {
                _tabbedPage = eventArgs.NewElement;
                ((IPageController)_tabbedPage).InternalChildren.CollectionChanged += OnChildrenCollectionChanged;
                // Applied once on attach, because the collection event only fires on later
                // changes.
                ChangeFontSize();
            }
        }

        private void ChangeFontSize()
        {
            try
            {
                // Expected path: renderer child 0 is a RelativeLayout, its child 1 is the
                // BottomNavigationView, whose child 0 is the menu view. Each menu item's child 1
                // is a BaselineLayout holding two labels.
                if (!(this.GetChildAt(0) is RelativeLayout relativeLayout)) return;
                if (!(relativeLayout.GetChildAt(1) is BottomNavigationView bottomNavigationArea)) return;
                if (!(bottomNavigationArea.GetChildAt(0) is BottomNavigationMenuView bottomNavigationMenuView)) return;
                for (int i = 0; i < bottomNavigationMenuView.ChildCount; i++)
                {
                    if (!(bottomNavigationMenuView.GetChildAt(i) is BottomNavigationItemView bottomNavigationItemView)) continue;
                    if (!(bottomNavigationItemView.GetChildAt(1) is BaselineLayout baselineLayout)) continue;
                    // The label at child 0 is set to 8 and the label at child 1 to 9. The TextSize
                    // setter uses scaled-pixel units.
                    var smallLabel = (TextView)baselineLayout.GetChildAt(0);
                    if (smallLabel != null)
                        smallLabel.TextSize = 8;
                    var largeLabel = (TextView)baselineLayout.GetChildAt(1);
                    if (largeLabel != null)
                        largeLabel.TextSize = 9;
                }
            }
            catch (Exception) { }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The flag makes the unsubscribe run only once, even if Dispose is called
                    // again.
                    if (_disposed == false)
                    {
                        _disposed = true;
                        if (_tabbedPage != null)
                            ((IPageController)_tabbedPage).InternalChildren.CollectionChanged -= OnChildrenCollectionChanged;

                    }
                }
                // The base dispose runs whether or not disposing is true, and any exception from
                // either step is swallowed.
                base.Dispose(disposing);
            }
            catch (Exception) { }
        }
    }
}
