// Stands in for Plugin.Nfc: a tag is a file holding a standard NDEF message (NFC Forum record encoding).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Plugin.Nfc.Abstractions;

namespace Plugin.Nfc.Abstractions
{
    public enum NdefTypeNameFormat
    {
        Empty, NFCWellKnown, Media, AbsoluteUri, External, Unknown, Unchanged, Reserved
    }

    public delegate void TagInfoHandler(ITagInfo tagInfo);

    public delegate void NfcMessageHandler(string message);

    public class NfcRecordInfo
    {
        public NfcRecordInfo(NdefTypeNameFormat tnf, string type, byte[] payload)
        {
            NdefTnf = tnf;
            NdefType = type;
            NdefPayload = payload;
        }

        public NdefTypeNameFormat NdefTnf { get; }

        public string NdefType { get; }

        public byte[] NdefPayload { get; }
    }

    public interface ITagInfo
    {
        NfcRecordInfo[] Records { get; }

        int Capacity { get; }
    }

    public class NfcTagInfo : ITagInfo
    {
        public NfcTagInfo(List<NfcRecordInfo> records, int capacity)
        {
            Records = records.ToArray();
            Capacity = capacity;
        }

        public NfcRecordInfo[] Records { get; }

        public int Capacity { get; }
    }

    /// <summary>
    /// The texts the plugin reports through NfcError.
    /// </summary>
    public class NfcMessageString
    {
        public string NotNdefCompliantTag { get; set; }
        public string ReadOnlyTag { get; set; }
        public string NotSupportedTag { get; set; }
        public string EmptyTag { get; set; }
        public string ReadFailed { get; set; }
        public string ReadSuccess { get; set; }
        public string WriteFailed { get; set; }
        public string WriteSuccess { get; set; }
        public string UnexpectedError { get; set; }
    }
}

namespace Plugin.Nfc
{
    public static class CrossNfc
    {
        public static NfcImplementation Current { get; } = new NfcImplementation();

#if NET
        /// <summary>
        /// The string extra of an NDEF_DISCOVERED intent that names the tag file.
        /// </summary>
        public const string ExtraTagFile = "android.nfc.extra.TAG";

        public static void SetCurrentActivityResolver(Func<global::Android.App.Activity> activityResolver)
        {
            Current.ActivityResolver = activityResolver;
        }

        /// <summary>
        /// Android delivers a tag entering the field as an intent: reads the tag named by ExtraTagFile.
        /// </summary>
        public static void OnNewIntent(global::Android.Content.Intent intent)
        {
            Current.TagEntered(intent.GetStringExtra(ExtraTagFile));
        }
#endif
    }

    public class NfcImplementation
    {
        /// <summary>
        /// The NDEF memory size of a tag file; a longer message cannot be written.
        /// </summary>
        public const int TagCapacity = 8192;

        private readonly object _gate = new object();
        private readonly ManualResetEventSlim _tagAbsent = new ManualResetEventSlim(true);
        private string _tagFile;

        public event TagInfoHandler TagDiscovered;
        public event TagInfoHandler MessagePublished;
        public event NfcMessageHandler NfcError;
        public event NfcMessageHandler NfcErrorLogger;

        internal Func<object> ActivityResolver { get; set; }

        public string[] RecordTypesAsString { get; set; }

        public NfcMessageString MessageString { get; set; } = new NfcMessageString();

        /// <summary>
        /// True unless the phone says otherwise.
        /// </summary>
        public bool IsAvailable { get; set; } = true;

        public bool IsEnabled { get; set; } = true;

        public bool IsWritingSupported { get; set; } = true;

        /// <summary>
        /// On Android a tag reaches the app as an intent whether or not a session runs, so the
        /// session calls have nothing to switch; the alert text is for iOS.
        /// </summary>
        public void StartListening(string alertMessage)
        {
        }

        public void StopListening()
        {
        }

        public void StopListening(string alertMessage)
        {
        }

        /// <summary>
        /// A tag (file) enters the field: its NDEF message is read and TagDiscovered raised.
        /// </summary>
        public void TagEntered(string tagFile)
        {
            lock (_gate)
            {
                _tagFile = tagFile;
                _tagAbsent.Reset();
            }

            NfcRecordInfo[] records;
            try
            {
                var message = File.ReadAllBytes(tagFile);
                if (message.Length == 0)
                {
                    Fail(MessageString.EmptyTag, $"Tag '{tagFile}' holds no NDEF message");
                    return;
                }
                records = NdefMessage.Decode(message);
            }
            catch (FormatException exception)
            {
                Fail(MessageString.NotNdefCompliantTag, exception.Message);
                return;
            }
            catch (Exception exception)
            {
                Fail(MessageString.ReadFailed, exception.Message);
                return;
            }
            TagDiscovered?.Invoke(new NfcTagInfo(records.ToList(), TagCapacity));
        }

        /// <summary>
        /// The tag leaves the field; releases WaitUntilTagIsRemoved.
        /// </summary>
        public void TagRemoved()
        {
            lock (_gate)
            {
                _tagFile = null;
                _tagAbsent.Set();
            }
        }

        /// <summary>
        /// Blocks until the tag has left the field.
        /// </summary>
        public void WaitUntilTagIsRemoved()
        {
            _tagAbsent.Wait();
        }

        /// <summary>
        /// Writes the records as one NDEF message to the tag in the field; success is told by
        /// MessagePublished, failure by NfcError.
        /// </summary>
        public void PublishMessage(ITagInfo tagInfo)
        {
            string tagFile;
            lock (_gate)
            {
                tagFile = _tagFile;
            }

            try
            {
                if (tagFile == null)
                    throw new IOException("No tag in the field");
                var message = NdefMessage.Encode(tagInfo.Records);
                if (message.Length > TagCapacity)
                    throw new IOException($"NDEF message of {message.Length} bytes exceeds the tag capacity {TagCapacity}");
                File.WriteAllBytes(tagFile, message);
            }
            catch (UnauthorizedAccessException exception)
            {
                Fail(MessageString.ReadOnlyTag, exception.Message);
                return;
            }
            catch (Exception exception)
            {
                Fail(MessageString.WriteFailed, exception.Message);
                return;
            }
            MessagePublished?.Invoke(tagInfo);
        }

        private void Fail(string message, string detail)
        {
            NfcErrorLogger?.Invoke(detail);
            NfcError?.Invoke(message);
        }
    }

    /// <summary>
    /// NDEF message encoding (NFC Forum NDEF 1.0): each record has a header byte
    /// MB|ME|CF|SR|IL|TNF, the type length, a 1-byte (SR) or 4-byte payload length, an optional
    /// id length, then type, id and payload. Public for the phone, which makes and reads tag files with it.
    /// </summary>
    public static class NdefMessage
    {
        private const byte Mb = 0x80, Me = 0x40, Cf = 0x20, Sr = 0x10, Il = 0x08, TnfMask = 0x07;

        public static NfcRecordInfo[] Decode(byte[] message)
        {
            var records = new List<NfcRecordInfo>();
            var position = 0;
            MemoryStream chunks = null;
            NdefTypeNameFormat chunkTnf = NdefTypeNameFormat.Empty;
            string chunkType = null;

            byte[] Take(long count)
            {
                if (count > message.Length - position)
                    throw new FormatException($"NDEF record runs past the end of the message at byte {position}");
                var bytes = new byte[count];
                Array.Copy(message, position, bytes, 0, count);
                position += (int)count;
                return bytes;
            }

            while (true)
            {
                var header = Take(1)[0];
                if (((header & Mb) != 0) != (position == 1))
                    throw new FormatException("NDEF message begin flag misplaced");
                var tnf = (NdefTypeNameFormat)(header & TnfMask);
                var typeLength = Take(1)[0];
                var lengthBytes = Take((header & Sr) != 0 ? 1 : 4);
                var payloadLength = lengthBytes.Aggregate(0L, (length, b) => (length << 8) | b);
                var idLength = (header & Il) != 0 ? Take(1)[0] : 0;
                var type = Encoding.UTF8.GetString(Take(typeLength));
                Take(idLength);
                var payload = Take(payloadLength);

                if (chunks != null)
                {
                    // Middle and last chunks carry TNF Unchanged and no type.
                    if (tnf != NdefTypeNameFormat.Unchanged || typeLength != 0)
                        throw new FormatException("NDEF chunk with its own type");
                    chunks.Write(payload, 0, payload.Length);
                    if ((header & Cf) == 0)
                    {
                        records.Add(new NfcRecordInfo(chunkTnf, chunkType, chunks.ToArray()));
                        chunks = null;
                    }
                }
                else if (tnf == NdefTypeNameFormat.Unchanged)
                {
                    throw new FormatException("NDEF record of TNF Unchanged outside a chunk");
                }
                else if ((header & Cf) != 0)
                {
                    chunkTnf = tnf;
                    chunkType = type;
                    chunks = new MemoryStream();
                    chunks.Write(payload, 0, payload.Length);
                }
                else
                {
                    records.Add(new NfcRecordInfo(tnf, type, payload));
                }

                if ((header & Me) != 0)
                {
                    if (chunks != null || position != message.Length)
                        throw new FormatException("NDEF message end flag misplaced");
                    return records.ToArray();
                }
            }
        }

        public static byte[] Encode(NfcRecordInfo[] records)
        {
            // An NDEF message without records is one empty record.
            if (records.Length == 0)
                return new byte[] { Mb | Me | Sr, 0, 0 };

            using (var message = new MemoryStream())
            {
                for (var index = 0; index < records.Length; index++)
                {
                    var type = Encoding.UTF8.GetBytes(records[index].NdefType ?? string.Empty);
                    var payload = records[index].NdefPayload ?? new byte[0];
                    var isShort = payload.Length <= byte.MaxValue;
                    if (type.Length > byte.MaxValue)
                        throw new FormatException("NDEF record type longer than 255 bytes");

                    message.WriteByte((byte)((index == 0 ? Mb : 0) | (index == records.Length - 1 ? Me : 0) |
                                             (isShort ? Sr : 0) | ((int)records[index].NdefTnf & TnfMask)));
                    message.WriteByte((byte)type.Length);
                    if (isShort)
                        message.WriteByte((byte)payload.Length);
                    else
                        message.Write(new[] { (byte)(payload.Length >> 24), (byte)(payload.Length >> 16), (byte)(payload.Length >> 8), (byte)payload.Length }, 0, 4);
                    message.Write(type, 0, type.Length);
                    message.Write(payload, 0, payload.Length);
                }
                return message.ToArray();
            }
        }
    }
}
