using System;
using CommunityToolkit.Mvvm.ComponentModel;
using EldaDor.Models;
using DataModel.Extension;
using Language;

namespace EldaDor.ViewModels.Items
{
    /// <summary>
    /// A ViewModel for the history record list items.
    /// </summary>
    public class HistoryRecordViewModel : ObservableRecipient, IComparable<HistoryRecordViewModel>, IEquatable<HistoryRecordViewModel>
    {
        /// <summary>
        /// The backing field for the IsSearchingGeolocation property.
        /// </summary>
        private bool _isSearchingGeolocation;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HistoryRecordViewModel() => BaseRecord = new HistoryRecord();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="historyRecord">The <see cref="HistoryRecord"/> to present.</param>
        public HistoryRecordViewModel(HistoryRecord historyRecord) : this()
        {
            // The base constructor first assigns a fresh record; this overwrites it with the given
            // one before any derived values are read from it.
            BaseRecord = historyRecord;
            // The cloud flag is captured once here, so later changes to the record's settings are
            // not reflected.
            WithCloudConnection = BaseRecord.WithCloudConnection();
            // This is set only on this path; the parameterless constructor leaves it false.
            IsGeoLocationSupported = true;
        }

        /// <summary>
        /// The base history record.
        /// </summary>
        public HistoryRecord BaseRecord { get; }

        /// <summary>
        /// Compares the base records.
        /// </summary>
        public int CompareTo(HistoryRecordViewModel other) => BaseRecord.CompareTo(other.BaseRecord);

        /// <summary>
        /// Compares the base records.
        /// </summary>
        public bool Equals(HistoryRecordViewModel other) => BaseRecord.Equals(other?.BaseRecord);

        /// <summary>
        /// The record GUIDD.
        /// </summary>
        public string GuidD => BaseRecord.GuidD;

        /// <summary>
        /// The time the record was read in UTC.
        /// </summary>
        public DateTime ReadUtcTimestamp => BaseRecord.ReadUtcTimestamp;

        /// <summary>
        /// If searched: Location geocoding in progress, else: The formatted geo location address, else: Latitude / Longitude as string.
        /// </summary>
        public string LocationAddress
        {
            // Order matters: the searching text takes priority over a stored address, and the
            // address over raw coordinates. With none of these it returns an empty string.
            get
            {
                if (_isSearchingGeolocation) return Strings.LocationSearching;
                if (HasLocationAddress) return BaseRecord.LocationAddress;
                // Coordinates are shown with six decimals, for example LAT=48.137154.
                return HasGeoLocation ? $"{Strings.Location}: LAT={BaseRecord.LocationLatitude:f6} LON={BaseRecord.LocationLongitude:f6}" : string.Empty;
            }
        }

        /// <summary>
        /// The Sensor ID or an empty string.
        /// </summary>
        public string SensorId => BaseRecord.SensorId ?? string.Empty;

        /// <summary>
        /// The complete read text with the time the data was read.
        /// </summary>
        public string ReadText => $"{Strings.Read}: {ReadLocalTime}";

        /// <summary>
        /// The shipment text.
        /// </summary>
        public string Shipment => BaseRecord.Shipment;

        /// <summary>
        /// Sets or clear the <see cref="_isSearchingGeolocation"/> flag.
        /// </summary>
        public bool IsSearchingGeolocation
        {
            // There is no getter; the flag is only read through LocationAddress, so setting it
            // must raise change on that property.
            set
            {
                _isSearchingGeolocation = value;
                OnPropertyChanged(nameof(LocationAddress));
            }
        }

        /// <summary>
        /// True if cloud upload is enabled.
        /// </summary>
        public bool WithCloudConnection { get; }

        /// <summary>
        /// True if geo location is was enabled.
        /// </summary>
        public bool IsGeoLocationSupported { get; }


        /// <summary>
        /// True if cloud upload is enabled and record was successfully uploaded.
        /// </summary>
        public bool ShowCloudUploadDone => WithCloudConnection && IsUploaded;

        /// <summary>
        /// True if cloud upload is enabled and the record has not been uploaded yet.
        /// </summary>
        public bool ShowCloudUploading => WithCloudConnection && !IsUploaded;

        /// <summary>
        /// The entered PIN for an event event record
        /// </summary>
        public string EnteredPin => BaseRecord.EnteredPin;

        /// <summary>
        /// True if the displayed PIN matches the entered PIN.
        /// </summary>
        public bool ShowEventStatus => BaseRecord.DisplayPin.CompareExt(BaseRecord.EnteredPin);

        /// <summary>
        /// True if no event has been recorded.
        /// </summary>
        public bool ShowNoEventsStatus => HasNoEvents;

        /// <summary>
        /// True if any event was recorded.
        /// </summary>
        public bool ShowAnyEventsStatus => HasAnyEvents;

        /// <summary>
        /// The local timestamp when the record was read.
        /// </summary>
        private string ReadLocalTime => BaseRecord.ReadUtcTimestamp.ToLocalTimeCurrentCultureString();

        /// <summary>
        /// True if any record type is available.
        /// </summary>
        private bool HasAnyEvents => (BaseRecord.HasShockEvents || BaseRecord.HasShockDetails || BaseRecord.HasTemperatureEvents || BaseRecord.HasHumidityEvents);

        /// <summary>
        /// True if no record type is available.
        /// </summary>
        private bool HasNoEvents => !HasAnyEvents;

        /// <summary>
        /// True if a formatted geo location address was found.
        /// </summary>
        private bool HasLocationAddress => (!string.IsNullOrEmpty(BaseRecord.LocationAddress));

        /// <summary>
        /// True if a geo location is available.
        /// </summary>
        private bool HasGeoLocation
        {
            get
            {
                // A location counts as missing only when latitude, longitude, altitude and
                // accuracy are all exactly zero; any single non-zero field makes it present.
                if (BaseRecord.LocationLatitude.Equals(0)) if (BaseRecord.LocationLongitude.Equals(0)) if (BaseRecord.LocationAltitude.Equals(0)) return !BaseRecord.LocationAccuracy.Equals(0);
                return true;
            }
        }

        /// <summary>
        /// If a geo coordinates location is available, the geo location data is returned. Null otherwise.
        /// </summary>
        public GeoLocationData GeoLocation
        {
            get
            {
                // Uses the displayed text as the test, so it returns null while a search is
                // running or when neither an address nor coordinates exist.
                if (LocationAddress.Equals(Strings.LocationSearching) || string.IsNullOrEmpty(LocationAddress)) return default;
                // Returns the stored address, which may be empty when only coordinates are known.
                return new GeoLocationData(BaseRecord.LocationAccuracy, BaseRecord.LocationAltitude, BaseRecord.LocationLatitude, BaseRecord.LocationLongitude, BaseRecord.LocationAddress);
            }
        }

        /// <summary>
        /// Compares the geo coordinates with the record geo coordinates.
        /// </summary>
        public bool GeoLocationEquals(double latitude, double longitude) => BaseRecord.LocationLatitude.Equals(latitude) && BaseRecord.LocationLongitude.Equals(longitude);

        /// <summary>
        /// Updates the cloud upload status.
        /// </summary>
        public void UpdateUploadStatus()
        {
            // IsUploaded reads the record directly, so after changing the record the caller must
            // call this to refresh bindings.
            OnPropertyChanged(nameof(ShowCloudUploadDone));
            OnPropertyChanged(nameof(ShowCloudUploading));
        }

        /// <summary>
        /// True if the record has been successfully uploaded.
        /// </summary>
        public bool IsUploaded => BaseRecord.IsUploaded;

        /// <summary>
        /// Update the event status (PIN, Read).
        /// </summary>
        public void UpdateEventStatus()
        {
            // The event flags read the record on every access. This only notifies bindings after
            // the record has changed.
            OnPropertyChanged(nameof(ShowEventStatus));
            OnPropertyChanged(nameof(ShowNoEventsStatus));
            OnPropertyChanged(nameof(ShowAnyEventsStatus));
        }
    }
}
