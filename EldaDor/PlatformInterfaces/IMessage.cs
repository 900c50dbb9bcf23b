/*
 * Declares platform hooks that show a message as a long or short alert.
 */
namespace EldaDor.PlatformInterfaces
{
    public interface IMessage
    {
        void ShowAlertLong(string message);

        void ShowAlertShort(string message);
    }
}
