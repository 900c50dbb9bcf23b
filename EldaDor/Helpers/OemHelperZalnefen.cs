/*
 * Gives the shared app a second vendor profile through IOemHelper, with a single sensor type, no
 * stop-sensor or geolocation support, and cloud upload into one fixed folder without customer ids.
 * Its arrays each hold one element, and its demo history holds one record with humidity and
 * rotational-speed flags set.
 */
using DataModel;
using EldaDor.Interfaces;
using EldaDor.Models;
using Language;
using Xamarin.Forms;

namespace EldaDor.Helpers
{
    public class OemHelperZalnefen : IOemHelper
    {
        public string SensorName => "ROlog";
        
        public string BleSensorNames => "ROlog";
        
        public string NfcSensorNames => "ROlog";

        public string SensorDescription => Strings.OperationLogger;

        public SensorType DefaultSensorType => SensorType.ZalnefenRolog;

        public string ImpressumHtmlPath => $"EldaDor.Html.Impressum_ZALNEFEN.html";
        
        public string ImpressumHtmlPathDe => $"EldaDor.Html.Impressum_ZALNEFEN_de.html";

        public string AppLogoSource => "ZalnefenRolog.png";
        
        /// <summary>
        /// Looked up on every get from the running application's resource dictionary, so
        /// Application.Current must exist and hold a Color under this key; a missing key throws
        /// from the indexer and a value of another type fails the cast.
        /// </summary>
        public Color AppLogoBackgroundColor => (Color)Application.Current.Resources["CommonTextColor"]; 

        public bool IsStopSensorSupported => false;

        public bool IsGeoLocationSupported => false;

        public bool IsCloudUploadSupported => true;

        public string CloudFolderDefault => "/users/share-2963/ZALNEFEN";

        public bool IsCloudCustomerIdSupported => false;

        /// <summary>
        /// Empty, which matches IsCloudCustomerIdSupported being false for this profile.
        /// </summary>
        public string CloudFolderCustomerBase => string.Empty;

        public string PlainEmailMessage => Strings.RologPlainEmailMessage;

        public string PlainEmailFooter => Strings.RologPlainEmailFooter;

        public string HtmlEmailMessage => Strings.RologHtmlEmailMessage;

        public string HtmlEmailFooter => Strings.RologHtmlEmailFooter;

        public string EmailSubject => Strings.RologEmailSubject;

        public string[] NdefRecordTypesAsString { get; } = { SensorType.ZalnefenRolog.GetRecordTypeAsString() };
        
        public SensorType[] SensorTypes { get; } = { SensorType.ZalnefenRolog };
        
        public HistoryRecord[] DemoHistoryRecords { get; } = {
            new HistoryRecord{ GuidD = "e3e8af5e-b2f0-4687-8faf-606658429403", SensorType = SensorType.ZalnefenRolog, 
                Shipment = "ROlog Demo", ReadUtcTimestamp = new System.DateTime(2018,12,5,13,2,1),  
                HasShockEvents = false, HasTemperatureEvents = false, HasHumidityEvents = true, HasRotationalSpeedEvents = true },
        };
    }
}
