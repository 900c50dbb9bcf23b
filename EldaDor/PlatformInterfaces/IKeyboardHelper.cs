/*
 * Declares a single platform hook for hiding the on-screen keyboard.
 */
namespace EldaDor.PlatformInterfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
