/*
 * Platform NFC reader contract: it reports availability, starts a scan with a prompt text and
 * delivers results or errors through events.
 */
namespace EldaDor.Interfaces
{
    public interface INfcService
    {
        event NfcServiceResultDelegate ResultCallback;
        event NfcServiceErrorDelegate ErrorCallback;
        bool IsAvailable { get; }
        bool IsEnabled { get; }

        bool IsWritingSupported { get; }
        string StopPin { set; }

        void StartNfcScan(string alertMessage);
        void WaitUntilTagIsRemoved();
        void SetWaitingUntilTagIsRemoved(bool value);
    }
}
