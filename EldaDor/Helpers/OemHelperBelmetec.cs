/*
 * Supplies one vendor's branding, wording and feature switches through IOemHelper, so shared app
 * code can read sensor names, logo, legal-page paths, cloud folders, email texts and supported
 * sensor types without knowing the vendor. Members with text values are expression-bodied, so the
 * Strings entries are read on every access instead of being stored. The array members are built
 * once per instance and list two sensor types in the same order, with their NDEF record type
 * strings and with canned demo history.
 */
using DataModel;
using EldaDor.Interfaces;
using EldaDor.Models;
using Language;
using Xamarin.Forms;

namespace EldaDor.Helpers
{
    public class OemHelperBelmetec : IOemHelper
    {
        public string SensorName => "BELMETEC G-Log";
        
        public string BleSensorNames => "BELMETEC G-Log 2";
        
        public string NfcSensorNames => "BELMETEC G-Log / BELMETEC G-Log 2";

        /// <summary>
        /// Evaluated on every get, as are the email texts below, so whatever Strings returns at
        /// that moment is used.
        /// </summary>
        public string SensorDescription => Strings.DigitalShockSensor;

        public SensorType DefaultSensorType => SensorType.BelmetecGlog;

        public string ImpressumHtmlPath => "EldaDor.Html.Impressum.html";
        
        public string ImpressumHtmlPathDe => $"EldaDor.Html.Impressum_de.html";

        public string AppLogoSource => "BelmetecGlog.png";

        public Color AppLogoBackgroundColor => Color.Transparent;

        public bool IsStopSensorSupported => true;

        public bool IsGeoLocationSupported => true;

        public bool IsCloudUploadSupported => true;
        
        public string CloudFolderDefault => "/users/share-2963/BELMETEC";
        
        /// <summary>
        /// Customer-id uploads are enabled for this profile, so CloudFolderCustomerBase returns a
        /// non-empty base folder alongside the default one.
        /// </summary>
        public bool IsCloudCustomerIdSupported => true;
        
        public string CloudFolderCustomerBase => "/users/share-2963/Customer";

        public string PlainEmailMessage => Strings.BelmetecGlogPlainEmailMessage;

        public string PlainEmailFooter => Strings.BelmetecGlogPlainEmailFooter;

        public string HtmlEmailMessage => Strings.BelmetecGlogHtmlEmailMessage;

        public string HtmlEmailFooter => Strings.BelmetecGlogHtmlEmailFooter;

        public string EmailSubject => Strings.BelmetecGlogEmailSubject;

        /// <summary>
        /// Auto-property initializers run once per instance, so every caller gets the same array
        /// and can change its elements; the entries follow the same order as SensorTypes.
        /// </summary>
        public string[] NdefRecordTypesAsString { get; } = {SensorType.BelmetecGlog.GetRecordTypeAsString(),
                                                            SensorType.BelmetecGlog2.GetRecordTypeAsString()};
        
        public SensorType[] SensorTypes { get; } = {SensorType.BelmetecGlog,
                                                    SensorType.BelmetecGlog2};

        /// <summary>
        /// Six demo entries, three per sensor type. Flags left out of an initializer keep
        /// HistoryRecord's defaults, so the first-type entries never set humidity and the
        /// second-type entries never set rotational speed; only the second entry sets DisplayPin.
        /// </summary>
        public HistoryRecord[] DemoHistoryRecords { get; } = {
            new HistoryRecord{ GuidD = "2d603411-3918-4a56-9e80-aaecf161f4f8", SensorType = SensorType.BelmetecGlog, 
                Shipment = "Demo #11-04", ReadUtcTimestamp = new System.DateTime(2017,11,5,8,46,2),  
                HasShockEvents = false, HasTemperatureEvents = false, HasRotationalSpeedEvents = false},
            new HistoryRecord{ GuidD = "448c429a-cc9e-4489-ad4c-8760f3bea5a8", SensorType = SensorType.BelmetecGlog, 
                Shipment = "Demo #06-27", ReadUtcTimestamp = new System.DateTime(2017,10,25,8,23,36), 
                HasShockEvents = true, HasTemperatureEvents = true, HasRotationalSpeedEvents = false, DisplayPin="12" },
            new HistoryRecord{ GuidD = "4c7bde34-a066-4b31-a710-ae23a772dee3", SensorType = SensorType.BelmetecGlog, 
                Shipment = "Demo #09-05", ReadUtcTimestamp = new System.DateTime(2017,11,7,10,36,42), 
                HasShockEvents = true, HasTemperatureEvents = true, HasRotationalSpeedEvents = false},
            new HistoryRecord{ GuidD = "f0d0689f-2938-4546-b95b-90c0cbe434a8", SensorType = SensorType.BelmetecGlog2, 
                Shipment = "G-Log BLE #12", ReadUtcTimestamp = new System.DateTime(2018,7,16,20,24,24), 
                HasShockEvents = false, HasTemperatureEvents = true, HasHumidityEvents = true },
            new HistoryRecord{ GuidD = "f0d0689f-2938-4546-b95b-90c0cbe434a9", SensorType = SensorType.BelmetecGlog2, 
                Shipment = "G-Log BLE #13", ReadUtcTimestamp = new System.DateTime(2018,7,16,20,24,24), 
                HasShockEvents = false, HasTemperatureEvents = false, HasHumidityEvents = true },
            new HistoryRecord{ GuidD = "f0d0689f-2938-4546-b95b-90c0cbe434aa", SensorType = SensorType.BelmetecGlog2, 
                Shipment = "G-Log BLE #14", ReadUtcTimestamp = new System.DateTime(2018,7,16,20,24,24), 
                HasShockEvents = false, HasTemperatureEvents = true, HasHumidityEvents = false }
        };
    }
}
