/*
 * Declares a parameterless callback, so a listener learns of the change but receives no record.
 */
namespace EldaDor.Interfaces
{
    public delegate void SelectedHistoryRecordVmChangedDelegate();
}
