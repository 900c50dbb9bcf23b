using DataModel.Interfaces;
using System;
using Newtonsoft.Json;

namespace DataModel.Json
{
    /// <summary>
    /// The qr code profile stores the type of the qr code (alarm sensor, master key, logger), an binary encoded payload 
    /// if the type if of QrCodeSensor and a magic number to be able to 'Qr code sensor' qr codes which have been wrongly scanned.
    /// </summary>
    public class QrCodeProfile
    {
        /// <summary>
        /// Gets the sensor type from its record type string.
        /// </summary>
        [JsonIgnore]
        public SensorType SensorType
        {
            // Computed from Type on each read and never serialized; its result for a null or
            // unknown Type depends on SensorTypes.
            get => SensorTypes.GetSensorTypeFromRecordTypeString(Type);
        }

        /// <summary>
        /// Gets or sets the payload as binray.
        /// </summary>
        [JsonIgnore]
        public byte[] PayloadBytes { get; set; }

        /// <summary>
        /// Type of the string as a string, e.g. "AL01" means a BelmetecGlue sensor
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// payload (only for QrCodeTypeSensor type) as base64 string
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// magic number (or checksum)
        /// </summary>
        public string Check { get; set; }

        /// <summary>
        /// Used by Json.NET, which leaves PayloadBytes null because it is ignored; only the
        /// Deserialize extension fills it after the check passes.
        /// </summary>
        [JsonConstructor]
        public QrCodeProfile() {}

        /// <summary>
        /// Builds a profile whose Check matches Content, because both come from the same
        /// payloadBytes.
        /// </summary>
        internal QrCodeProfile(SensorType sensorType, byte[] payloadBytes, IMd5Algorithm md5Algorithm)
        {
            Type    = sensorType.GetRecordTypeAsString();
            Content = Convert.ToBase64String(payloadBytes);
            Check   = md5Algorithm.ComputeMagicNumber(payloadBytes);
        }
    }

    public static class QrCodeProfileExtensions 
    {
        /// <summary>
        /// Returns only profiles whose Check matches the checksum of the decoded Content; anything
        /// else throws.
        /// </summary>
        public static QrCodeProfile Deserialize(this string json, IMd5Algorithm md5Algorithm)
        {
            var qrCodeProfile = json.Deserialize<QrCodeProfile>();

            // Rejects null JSON results and missing fields before decoding, so the steps below
            // never see null.
            if (qrCodeProfile?.Type == null || qrCodeProfile.Content == null || qrCodeProfile.Check == null)
                throw new Exception("No valid QR code");

            // Throws FormatException when Content is not valid base64.
            var payloadBytes = Convert.FromBase64String(qrCodeProfile.Content);
            var check        = md5Algorithm.ComputeMagicNumber(payloadBytes);
            // Compared as a case-sensitive ordinal string, so Check must match the computed magic
            // number character for character.
            if (check != qrCodeProfile.Check) throw new Exception("QR code has invalid hash value");

            // Set only after validation, so a returned profile always carries bytes that match its
            // Check.
            qrCodeProfile.PayloadBytes = payloadBytes;

            return qrCodeProfile;
        }
    }
}
