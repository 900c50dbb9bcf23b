/*
 * Drives NFC reading and writing of sensor tags through the shared CrossNfc plugin instance. The
 * constructor subscribes to tag, publish and error events and sets the accepted record types and
 * localized messages. A discovered tag is first checked. When StopPin is empty, its data is saved
 * and shown and the scan ends. When StopPin is set, a stop configuration is written back to the
 * tag after battery and PIN checks. ResultCallback gets false on each rejection and true only once
 * the plugin reports the message as published.
 */
using DataModel;
using DataModel.Json;
using EldaDor.Helpers;
using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.ViewModels.Pages;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Nfc;
using Plugin.Nfc.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using Language;
using Logging;
using Xamarin.Forms;

namespace EldaDor.Services
{
	public class NfcService : INfcService
	{
		private readonly ISensorDataService _sensorDataService;
		/// <summary>
		/// While this is true, discovered tags are ignored with only a warning, and neither
		/// callback fires.
		/// </summary>
		private bool _isWaitingUntilTagIsRemoved;

		public event NfcServiceResultDelegate? ResultCallback;
        
        public event NfcServiceErrorDelegate? ErrorCallback;

        public NfcService(ISensorDataService sensorDataService)
		{
            _sensorDataService = sensorDataService;
            // Handlers are added to the static CrossNfc.Current, so each NfcService instance adds
            // its own set.
            CrossNfc.Current.TagDiscovered += OnTagDiscovered;
			CrossNfc.Current.MessagePublished += OnMessagePublished;
            CrossNfc.Current.NfcError += OnNfcError;
            CrossNfc.Current.NfcErrorLogger += OnNfcErrorLogger;
			CrossNfc.Current.RecordTypesAsString = AppGlobals.NdefRecordTypesAsString;
            CrossNfc.Current.MessageString = new NfcErrorLocalizedDescription();
        }

        private void OnTagDiscovered(ITagInfo tagInfo)
        {
            if (_isWaitingUntilTagIsRemoved)
            {
                this.LogWarn("OnTagDiscovered() is canceled (is waiting until tag is removed)");
                return;
            }

            this.LogInfo("OnTagDiscovered()");
            // Invalid tags stop the scan with an alert and, as every rejection, give ResultCallback
            // false.
            if (!ContainsExpectedRecord(tagInfo))
            {
                var errorMessage = Strings.NoValidSensor;
                this.LogInfo("OnTagDiscovered(): " + errorMessage);
                ResultCallback?.Invoke(false);
                StopNfcScanWithAlert(errorMessage);
                return;
            }

            // Only the first record is used; ContainsExpectedRecord has already ensured it exists
            // and has an accepted type.
            var glogSensorData = new GlogSensorModel(tagInfo.Records[0].NdefType, tagInfo.Records[0].NdefPayload);
            // An empty StopPin means read mode, and this path raises no ResultCallback.
            if (string.IsNullOrEmpty(StopPin))
            {
                _sensorDataService.SaveAndShowGlogSensorData(glogSensorData, glogSensorData.NdefPayloadBytes);
                StopNfcScan();
                return;
            }

            // A sensor with a low battery is rejected before the PIN is checked.
            if (glogSensorData.IsBatteryDown)
            {
                ResultCallback?.Invoke(false);
                StopNfcScanWithAlert(Strings.NfcTagIsReadOnly);
                return;
            }

            var configuration = Globals.SensorDataStopSensor(glogSensorData.ShockDatarate, glogSensorData.ShockDuration,
                SensorTypes.GetSensorTypeFromRecordTypeString(tagInfo.Records[0].NdefType));
            if (string.IsNullOrEmpty(glogSensorData.StopPin))
            {
                ResultCallback?.Invoke(false);
                StopNfcScanWithAlert(Strings.NoStopPinSet);
                return;
            }

            if (StopPin != glogSensorData.StopPin)
            {
                ResultCallback?.Invoke(false);
                StopNfcScanWithAlert(Strings.PinIsInvalid);
                return;
            }

            // The reply keeps the first record's TNF and type, replaces its payload with the stop
            // configuration and reuses the tag's capacity. Success arrives later through
            // OnMessagePublished.
            var recordInfos = new List<NfcRecordInfo>
                { new(tagInfo.Records[0].NdefTnf, tagInfo.Records[0].NdefType,
                        SensorDataPayload.GetConfigurationPayloadBytes(configuration)) };
            CrossNfc.Current.PublishMessage(new NfcTagInfo(recordInfos, tagInfo.Capacity));
        }

        private static void StopNfcScan()
        {
            CrossNfc.Current.StopListening();
        }

        private static void StopNfcScanWithAlert(string alertMessage)
        {
            // On Android the message is also shown as an app alert; every platform passes it to
            // StopListening.
            if (Device.RuntimePlatform == Device.Android)
                AlertMessage.ShowLong(alertMessage);
            CrossNfc.Current.StopListening(alertMessage);
        }

        private void OnMessagePublished(ITagInfo tagInfo)
        {
            this.LogInfo("OnMessagePublished()");
            ResultCallback?.Invoke(true);
        }
        
        private void OnNfcError(string errorMessage)
		{
            this.LogInfo($"OnNfcError('{errorMessage}')");
            ErrorCallback?.Invoke(errorMessage);
        }
        
        private void OnNfcErrorLogger(string error)
		{
            this.LogError(error ?? "");
        }

		/// <summary>
		/// Returns false for a null tag, missing or empty records, a TNF other than well-known, or
		/// a type not in AppGlobals.NdefRecordTypesAsString.
		/// </summary>
		private static bool ContainsExpectedRecord(ITagInfo? tagInfo)
		{
			return tagInfo?.Records != null && tagInfo.Records.Length != 0 &&
			       tagInfo.Records[0].NdefTnf == NdefTypeNameFormat.NFCWellKnown &&
			       AppGlobals.NdefRecordTypesAsString.Any(recordTypeAsString =>
				       tagInfo.Records[0].NdefType.Equals(recordTypeAsString));
		}

		public bool IsAvailable => CrossNfc.Current.IsAvailable;

		public bool IsEnabled => CrossNfc.Current.IsEnabled;

		public bool IsWritingSupported => CrossNfc.Current.IsWritingSupported;

		/// <summary>
		/// Only this class reads the PIN; callers set it to choose between read mode and stop mode.
		/// </summary>
		public string? StopPin { private get; set; }

		/// <summary>
		/// Does nothing when NFC is unavailable or disabled, and the caller is not told.
		/// </summary>
		public void StartNfcScan(string alertMessage)
		{
			if (!IsAvailable || !IsEnabled)
				return;

			CrossNfc.Current.StartListening(alertMessage);
		}

		public void WaitUntilTagIsRemoved()
		{
			CrossNfc.Current.WaitUntilTagIsRemoved();
		}

        public void SetWaitingUntilTagIsRemoved(bool value)
        {
            _isWaitingUntilTagIsRemoved = value;
        }
    }
}
