/*
 * Lets a caller tell the app that an NFC read happened.
 */
namespace EldaDor.Interfaces
{
    public interface IAppLifetime
    {
        void OnNfcRead();
    }
}
