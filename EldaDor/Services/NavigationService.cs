/*
 * Opens pages on one NavigationPage supplied through SetNavigationPage; every open call does
 * nothing until that page is set. Sensor detail pages are pushed after popping back to the root,
 * so at most one detail page sits above it.
 */
using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.Pages;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EldaDor.Services
{
    public class NavigationService : INavigationService
    {
        private NavigationPage _navigation;
        
        public void OpenReadMeOssPage()
        {
            // Unlike the detail pages, this push does not pop to root first and is not awaited.
            _navigation?.PushAsync(new ReadMeOssPage());
        }

        public async void OpenSensorDetailsPage(string sensorId, string batteryCapacity)
        {
            await PushPageAsync(new SensorDetailsPage(sensorId, batteryCapacity));
        }

        public async void OpenSensorDetailsPage(HistoryRecord historyRecord)
        {
            await PushPageAsync(new SensorDetailsPage(historyRecord));
        }

        private async Task PushPageAsync(Page page)
        {
            if (_navigation == null)
            {
                return;
            }

            // A depth above 1 means pages sit on top of the root, so they are cleared first.
            if (_navigation.StackDepth > 1)
            {
                await _navigation.PopToRootAsync();
            }

            await _navigation.PushAsync(page);
        }

        /// <summary>
        /// Any pages pushed on the previous navigation page are popped before it is replaced.
        /// </summary>
        public async Task SetNavigationPage(NavigationPage navigation)
        {
            if (_navigation != null && _navigation.StackDepth > 1)
            {
                await _navigation.PopToRootAsync();
            }

            _navigation = navigation;
        }
    }
}
