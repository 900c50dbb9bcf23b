/*
 * The callback shapes an NFC service uses to report success or an error message.
 */
namespace EldaDor.Interfaces
{
    public delegate void NfcServiceResultDelegate(bool success);

    public delegate void NfcServiceErrorDelegate(string errorMessage);
}
