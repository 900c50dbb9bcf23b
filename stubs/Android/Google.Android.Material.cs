// Stands in for Google.Android.Material (Xamarin.Google.Android.Material): the bottom navigation views.
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.BottomNavigation
{
    /// <summary>
    /// Empty in this stub, unlike Material's view, which has a menu and a selected item.
    /// </summary>
    public class BottomNavigationView : FrameLayout
    {
    }

    public class BottomNavigationMenuView : ViewGroup
    {
    }

    public class BottomNavigationItemView : FrameLayout
    {
    }
}

namespace Google.Android.Material.Internal
{
    public class BaselineLayout : ViewGroup
    {
    }
}
