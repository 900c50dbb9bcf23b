/*
 * Turns one maintenance entry into display text: the timestamp as a local, current-culture string
 * and the flags as localized text.
 */
using DataModel.Glog;
using DataModel.Extension;

namespace EldaDor.ViewModels.Items
{
    public class MaintenanceInfoViewModel
    {
        public MaintenanceInfoViewModel(System.DateTime timestamp, MaintenanceFlags maintenanceFlags)
        {
            Timestamp = timestamp.ToLocalTimeCurrentCultureString();
            Description = Language.EnumConverter.ToText(maintenanceFlags);
        }
        public string Timestamp { get; }

        public string Description { get; }
    }
}
