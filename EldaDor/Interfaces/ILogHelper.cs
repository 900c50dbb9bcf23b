/*
 * Declares a single method for writing one message line.
 */
namespace EldaDor.Interfaces
{
    public interface ILogHelper
    {
        void WriteLine(string message);
    }
}
