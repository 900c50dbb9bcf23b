/*
 * Declares showing a text message as either a long or a short alert.
 */
namespace EldaDor.Interfaces
{
    public interface IMessage
    {
        void ShowAlertLong(string message);
        void ShowAlertShort(string message);
    }
}
