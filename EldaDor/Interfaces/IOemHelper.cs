/*
 * Declares get-only properties for sensor names, types and description, NDEF record types, demo
 * history, impressum pages, app logo, feature flags, cloud folders and email texts, so no member
 * can be set through it.
 */
using DataModel;
using EldaDor.Models;
using Xamarin.Forms;

namespace EldaDor.Interfaces
{
    public interface IOemHelper
    {
        string SensorName { get; }
        string BleSensorNames { get; }
        string NfcSensorNames { get; }
        string SensorDescription { get; }
        string[] NdefRecordTypesAsString { get; }
        SensorType[] SensorTypes { get; }
        /// <summary>
        /// The interface does not require this default to appear in SensorTypes.
        /// </summary>
        SensorType DefaultSensorType { get; }
        HistoryRecord[] DemoHistoryRecords { get; }
        string ImpressumHtmlPath { get; }
        string ImpressumHtmlPathDe { get; }
        string AppLogoSource { get; }
        Color AppLogoBackgroundColor { get; }
        bool IsStopSensorSupported { get; }
        bool IsGeoLocationSupported { get; }
        bool IsCloudUploadSupported { get; }
        string CloudFolderDefault { get; }
        bool IsCloudCustomerIdSupported { get; }
        /// <summary>
        /// Separate from IsCloudCustomerIdSupported, which the interface does not tie to this
        /// value.
        /// </summary>
        string CloudFolderCustomerBase { get; }
        /// <summary>
        /// Email text comes in plain and HTML forms, each split into a message and a footer.
        /// </summary>
        string PlainEmailMessage { get; }
        string PlainEmailFooter { get; }
        string HtmlEmailMessage { get;  }
        string HtmlEmailFooter { get; }
        string EmailSubject { get; }
    }
}
