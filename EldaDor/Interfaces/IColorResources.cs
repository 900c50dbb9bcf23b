/*
 * Two shared colours, given in whatever colour type T the implementer uses.
 */
namespace EldaDor.Interfaces
{
    public interface IColorResources<T>
    {
        T CommonBlueColor { get; }
        T CommonLightGrayColor { get; }
    }
}
