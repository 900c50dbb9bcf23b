/*
 * Subclass of the NFC plugin's message set whose constructor fills nine message properties with
 * localized texts. NfcService assigns an instance to CrossNfc.Current.MessageString, so plugin
 * alerts use these texts.
 */
using Language;
using Plugin.Nfc.Abstractions;

namespace EldaDor.Services
{
    public class NfcErrorLocalizedDescription : NfcMessageString
    {
        public NfcErrorLocalizedDescription()
        {
            NotNdefCompliantTag = Strings.NfcNotNdefCompliantTag;
            ReadOnlyTag = Strings.NfcTagIsReadOnly;
            NotSupportedTag = Strings.NfcNotSupportedTag;
            EmptyTag = Strings.NfcTagIsEmpty;
            ReadFailed = Strings.NfcReadFailed;
            ReadSuccess = Strings.NfcReadSuccess;
            WriteFailed = Strings.NfcWriteFailed;
            WriteSuccess = Strings.NfcWriteSuccess;
            UnexpectedError = Strings.UnexpectedError;
        }
    }
}
