/*
 * Shows a summary of the profile in a scanned sensor model and writes that model to the sensor
 * over BLE. The summary rows are built once, at construction. The write command starts BLE
 * communication by sensor ID. The base class then calls SetupBleWriter with the found device,
 * which copies the entered usage text into the model and installs a writer carrying the model's
 * sensor data. ActivityFinishedWithResult reports the outcome: it leaves the page on success and
 * shows an error text otherwise.
 */
using DataModel;
using DataModel.Ble;
using DataModel.Enums;
using DataModel.Extension;
using EldaDor.Interfaces;
using EldaDor.Helpers;
using EldaDor.Models;
using EldaDor.Pages.Modeless;
using EldaDor.Services;
using Language;
using Logging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Pages
{
    public class WriteSensorDetailsViewModel : BleServiceViewModel
    {
        /// <summary>
        /// The user's usage text, read only when the write is set up. A null value is sent as an
        /// empty string.
        /// </summary>
        public ValidatableObject<string> Usage { get; set; } = new ValidatableObject<string>();

        private readonly GlogSensorModel _glogSensorModel;
        private ObservableCollection<SummaryItem> _profileSettingsItems;


        public WriteSensorDetailsViewModel(GlogSensorModel glogSensorModel)
        {
            this.LogInfo($"{nameof(WriteSensorDetailsViewModel)}()");

            _glogSensorModel = glogSensorModel;
            // Built once, so later model changes do not update the displayed rows.
            ProfileSettingsItems = new ObservableCollection<SummaryItem>(ToProfileSettingsItems(glogSensorModel));

            WriteToSensorCommand = new Command(WriteToSensorExecute);
        }

        private void WriteToSensorExecute()
        {
            StartBleCommunication(_glogSensorModel.SensorId);
        }

        protected override void SetupBleWriter(BleBelmetecDevice bleDevice)
        {
            this.LogInfo($"{nameof(SetupBleWriter)}(ID='{bleDevice.SensorId}')");

            // Must run before the writer is created, because the writer is given SensorData, which
            // is expected to include the usage just set.
            _glogSensorModel.SetUsageData(_glogSensorModel.SensorId, Usage.Value ?? "");
            SetBluetoothBaseWriter(new BluetoothDataWriter(bleDevice.Device, bleDevice.SensorId, bleDevice.SensorType, _glogSensorModel.SensorData));
        }

        protected override void ActivityFinishedWithResult(GattRxTxWriteResult gattRxTxWriteResult)
        {
            this.LogInfo($"Write data to Sensor ID '{_glogSensorModel.SensorId}' finished with result '{gattRxTxWriteResult}'");

            // On success the page is popped without awaiting and an info dialog is shown.
            if (gattRxTxWriteResult == GattRxTxWriteResult.Success)
            {
                _ = Shell.Current.Navigation.PopAsync();
                AlertMessage.ShowInfoDialog(Strings.ActivationSuccessful);
            }
            else
            {
                // Schedule and profile failures share the activation-failed text. Any value not
                // listed here shows the unknown-error text.
                string message = gattRxTxWriteResult switch
                {
                    GattRxTxWriteResult.NotInDeliveryCondition => Strings.SensorIsNotInDeliveryCondition,
                    GattRxTxWriteResult.WriteSchedule => Strings.ActivationFailed,
                    GattRxTxWriteResult.WriteProfile => Strings.ActivationFailed,
                    GattRxTxWriteResult.FactoryReset => Strings.FactoryResetFailed,
                    GattRxTxWriteResult.UnknownError => Strings.UnknownError,
                    _ => Strings.UnknownError,
                };
                AlertMessage.ShowErrorDialog(message);
            }
        }

        public ObservableCollection<SummaryItem> ProfileSettingsItems
        {
            get => _profileSettingsItems;
            private set => SetProperty(ref _profileSettingsItems, value);
        }

        public ICommand WriteToSensorCommand { get; }

        /// <summary>
        /// Rows in order: ID, profile name, the shock rows (only when shock is active; the
        /// classification row only when it is not None), temperature range, and humidity (only for
        /// climate sensors). If building throws, the error is logged and the rows added so far are
        /// returned.
        /// </summary>
        private List<SummaryItem> ToProfileSettingsItems(GlogSensorModel glogSensorModel)
        {
            var summaryItemList = new List<SummaryItem>();

            try
            {
                // Formatting uses the app's registered text builder and its colour resources.
                var sensorDetailsModel = new SensorDetailsModel(glogSensorModel, App.GetService<ITextBuilder> (), App.ColorResources);
                summaryItemList.Add(new SummaryItem(Strings.SensorId, sensorDetailsModel.SensorId));

                summaryItemList.Add(new SummaryItem(Strings.ProfileName, sensorDetailsModel.ProfileName));
                if (sensorDetailsModel.IsShockActive)
                {
                    summaryItemList.Add(new SummaryItem(Strings.AccelerationThreshold, sensorDetailsModel.AccelerationThreshold));
                    summaryItemList.Add(new SummaryItem(Strings.MinimumShockDuration, sensorDetailsModel.MinimumShockDuration));
                    summaryItemList.Add(new SummaryItem(Strings.DataRate, sensorDetailsModel.DataRate));

                    if (sensorDetailsModel.EN60721Classification != EN60721Class.ClassificationNone)
                    {
                        summaryItemList.Add(new SummaryItem(Strings.EN60721Classification, sensorDetailsModel.EN60721ClassificationAsText));
                    }
                }

                summaryItemList.Add(new SummaryItem(Strings.TemperatureRange, sensorDetailsModel.TemperatureRange));
                if (sensorDetailsModel.SupportsClimateFeature)
                {
                    summaryItemList.Add(new SummaryItem(Strings.HumidityThreshold, sensorDetailsModel.HumidityRangeUpper));
                }
            }
            catch (System.Exception exception)
            {
                this.LogError(exception);
            }

            return summaryItemList;
        }
    }
}
