using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DataModel;
using EldaDor.Interfaces;
using EldaDor.ViewModels.Items;
using Logging;
using Xamarin.Forms;
using Language;
using Microsoft.Extensions.DependencyInjection;

namespace EldaDor.ViewModels.Pages
{
    /// <summary>
    /// History list page; the selected item lives in IDataService, so the selection is shared with
    /// other pages that use the same service.
    /// </summary>
    public class HistoryViewModel : CommonViewModel
    {
        private readonly IDataService _dataService;
        private ObservableCollection<HistoryRecordViewModel> _historyVmItems;

        public ObservableCollection<HistoryRecordViewModel> HistoryVmItems
        {
            private set => SetProperty(ref _historyVmItems, value);
            get => _historyVmItems;
        }

        public HistoryViewModel(IDataService dataService)
        {
            this.LogInfo($"{nameof(HistoryViewModel)}()");

            // DataService can be obtained from constructor argument or using App.GetService<IDataService>()
            _dataService = dataService;

            _dataService.SelectedHistoryRecordVmChanged += OnDataServiceSelectedHistoryRecordVmChanged;

            DeleteHistoryItemCommand = new Command<object>(DeleteHistoryItemExecute);
            HistoryItemTappedCommand = new Command<object>(HistoryItemTappedExecute);
        }

        public void OnPageAppearing()
        {
            IsBusy = true;
            (Application.Current as App)?.RunCloudUploadJob();

            // Start using Task.Run, so UI will not stall! The UI is updated a while later, but not causing a quasi standstill!
            Task.Run(() =>
            {
                try
                {
                    // The service's collection is assigned directly, not copied, so changes made
                    // through the service (such as DeleteRecord) show up in the list.
                    HistoryVmItems = _dataService.HistoryRecordVms;
                }
                catch (Exception exception)
                {
                    this.LogError(exception);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        internal void OnPageDisappearing()
        {
            // Clear reference here, so no ListItem selection will be there after page change!
            SelectedHistoryVmItem = null;
        }

        /// <summary>
        /// Changes made elsewhere to the service's selection are passed on to the binding here.
        /// </summary>
        private void OnDataServiceSelectedHistoryRecordVmChanged()
        {
            // Trigger OnSelectedHistoryVmItemChanged too
            OnPropertyChanged(nameof(SelectedHistoryVmItem));
        }

        //--
        public ICommand DeleteHistoryItemCommand { get; }
        public ICommand HistoryItemTappedCommand { get; }

        //--
        public HistoryRecordViewModel SelectedHistoryVmItem
        {
            set
            {
                _dataService.SelectedHistoryRecordVm = value;
                OnPropertyChanged(nameof(SelectedHistoryVmItem));
            }
            get => _dataService.SelectedHistoryRecordVm;
        }

        private async void HistoryItemTappedExecute(object item)
        {
            if (!(item is HistoryRecordViewModel historyRecordVm))
            {
                return;
            }
            this.LogInfo($"{nameof(HistoryItemTappedExecute)}() => Showing details (record '{historyRecordVm.Shipment}')...");

            var record = historyRecordVm.BaseRecord;

            // A relative route: it pushes onto the History tab through the History/SensorDetails
            // route and always sends IsNewData=false, so the page shows a stored record.
            // EscapeDataString throws if GuidD or EnteredPin is null; the location is the text the list
            // shows (searching, address or coordinates).
            var navigationPath =
                $"{nameof(AppShellRouting.SensorDetails)}?" +
                $"{nameof(SensorDetailsRouting.SensorType)}={Uri.EscapeDataString(record.SensorType.ToString())}&" +
                $"{nameof(SensorDetailsRouting.GuidD)}={Uri.EscapeDataString(record.GuidD)}&" +
                $"{nameof(SensorDetailsRouting.EnteredPin)}={Uri.EscapeDataString(record.EnteredPin)}&" +
                $"{nameof(SensorDetailsRouting.IsNewData)}={Uri.EscapeDataString("false")}&" +
                $"{nameof(SensorDetailsRouting.WithCloudConnection)}={Uri.EscapeDataString(record.WithCloudConnection().ToString())}&" +
                $"{nameof(SensorDetailsRouting.IsUploaded)}={Uri.EscapeDataString(record.IsUploaded.ToString())}&" +
                $"{nameof(SensorDetailsRouting.GeoLocationText)}={Uri.EscapeDataString(historyRecordVm.LocationAddress)}";

            await Shell.Current.GoToAsync(navigationPath);
        }

        private void DeleteHistoryItemExecute(object item)
        {
            if (!(item is HistoryRecordViewModel historyRecordVm))
            {
                return;
            }
            this.LogInfo($"{nameof(DeleteHistoryItemExecute)}() => Deleting record '{historyRecordVm.Shipment}'...");

            // The item is removed through the service; the list updates because it shares the
            // service's collection.
            _dataService.DeleteRecord(historyRecordVm);
        }
    }
}
