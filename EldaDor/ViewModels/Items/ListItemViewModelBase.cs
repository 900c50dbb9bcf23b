using System;
using CommunityToolkit.Mvvm.ComponentModel;
using DataModel.Extension;

namespace EldaDor.ViewModels.Items
{
    /// <summary>
    /// Base class for all list item ViewModels.
    /// </summary>
    public class ListItemViewModelBase : ObservableRecipient
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timestamp">The time stamp (in UTC).</param>
        protected ListItemViewModelBase(DateTime timestamp)
        {
            // The input is treated as UTC. A value of Local kind is left as is, and an Unspecified
            // kind is converted as if it were UTC.
            DateTime = timestamp.ToLocalTime();
            // The string is fixed at construction in the current culture, so later culture changes
            // do not update it.
            Timestamp = timestamp.ToLocalTimeCurrentCultureString();
        }

        /// <summary>
        /// The local timestamp as a string.
        /// </summary>
        public string Timestamp { get; }

        /// <summary>
        /// Localized DateTime value used by the DateTimeOffset for a line diagram.
        /// </summary>
        public System.DateTime DateTime { get; }

        /// <summary>
        /// The backing field for the IsNotShownInChart property.
        /// </summary>
        private bool _isNotShownInChart;

        /// <summary>
        /// True or false if the sample shall not be shown in the chart area.
        /// </summary>
        public bool IsNotShownInChart
        {
            get => _isNotShownInChart;
            set => SetProperty(ref _isNotShownInChart, value);
        }
    }
}
