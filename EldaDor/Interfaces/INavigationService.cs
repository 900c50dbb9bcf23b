/*
 * Declares awaited setup with a NavigationPage and opening of the read-me page and sensor details
 * pages, either by sensor id and battery text or from a HistoryRecord.
 */
using System.Threading.Tasks;
using EldaDor.Models;
using Xamarin.Forms;

namespace EldaDor.Interfaces
{
    public interface INavigationService
    {
        Task SetNavigationPage(NavigationPage page);
        void OpenReadMeOssPage();
        void OpenSensorDetailsPage(string sensorId, string batteryCapacity);
        void OpenSensorDetailsPage(HistoryRecord historyRecord);
    }
}
