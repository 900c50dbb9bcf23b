/*
 * Presents a sensor's logged activity events as a selectable list and orients a sensor picture by
 * the selected event's main orientation. Initialize loads the items from the sensor details model
 * and selects the first one, which runs the orientation mapping in the SelectedActivityEvent
 * setter. That setter shows either a top view or a side view and sets its rotation. It hides both
 * when there is no event or the orientation is not one of the six axis directions.
 */
using DataModel;
using EldaDor.Models;
using EldaDor.Services;
using EldaDor.ViewModels.Items;
using Logging;
using System.Collections.ObjectModel;
using System.Linq;

namespace EldaDor.ViewModels.Pages
{
    public class SensorDetailsActivityEventsViewModel : CommonViewModel
    {
        #region Fields

        private ObservableCollection<ActivityEventViewModel> _logActivityEvents;

        private ActivityEventViewModel _selectedActivityEvent;

        private readonly SensorDetailsModel _sensorDetails;

        private bool _showTopView;
        private double _topViewRotation;
        private bool _showSideView;
        private double _sideViewRotation;
        #endregion

        #region Constructors

        /// <summary>
        /// Keeps the model only; nothing is loaded until Initialize is called.
        /// </summary>
        public SensorDetailsActivityEventsViewModel(SensorDetailsModel sensorDetails)
        {
            this.LogInfo();
            _sensorDetails = sensorDetails;
        }
        #endregion

        #region Properties

        public double SensorViewHeight => HtmlChartHelper.ChartHeight + HtmlChartHelper.NavigationHeight;


        public void Initialize()
        {
            // IsBusy brackets the load. An empty event list leaves SelectedActivityEvent null, so
            // both views are hidden.
            IsBusy = true;
            LogActivityEvents = new ObservableCollection<ActivityEventViewModel>(_sensorDetails.GetLogActivityEventVms());
            SelectedActivityEvent = LogActivityEvents.FirstOrDefault();
            IsBusy = false;
        }

        public ObservableCollection<ActivityEventViewModel> LogActivityEvents
        {
            get => _logActivityEvents;
            set => SetProperty(ref _logActivityEvents, value);
        }
        public ActivityEventViewModel SelectedActivityEvent
        {
            get => _selectedActivityEvent;
            set
            {
                // The switch below runs after every assignment, including null.
                SetProperty(ref _selectedActivityEvent, value);
                switch (_selectedActivityEvent?.MainOrientation)
                {
                    // X and Y orientations use the top view with rotations of 270, 90, 180 and 0
                    // degrees; Z orientations use the side view with 180 or 0. The hidden view's
                    // rotation keeps its last value.
                    case Orientation.NegativeY:
                        ShowSideView = false;
                        ShowTopView = true;
                        TopViewRotation = 270;
                        break;
                    case Orientation.PositiveY:
                        ShowSideView = false;
                        ShowTopView = true;
                        TopViewRotation = 90;
                        break;
                    case Orientation.PositiveX:
                        ShowSideView = false;
                        ShowTopView = true;
                        TopViewRotation = 180;
                        break;
                    case Orientation.NegativeX:
                        ShowSideView = false;
                        ShowTopView = true;
                        TopViewRotation = 0;
                        break;
                    case Orientation.PositiveZ:
                        ShowTopView = false;
                        ShowSideView = true;
                        SideViewRotation = 180;
                        break;
                    case Orientation.NegativeZ:
                        ShowTopView = false;
                        ShowSideView = true;
                        SideViewRotation = 0;
                        break;
                    // Null events and any other orientation hide both views.
                    default:
                        ShowTopView = false;
                        ShowSideView = false;
                        break;
                }
            }
        }
        public bool ShowTopView
        {
            get => _showTopView;
            set => SetProperty(ref _showTopView, value);
        }
        public double TopViewRotation
        {
            get => _topViewRotation;
            set => SetProperty(ref _topViewRotation, value);
        }
        public bool ShowSideView
        {
            get => _showSideView;
            set => SetProperty(ref _showSideView, value);
        }
        public double SideViewRotation
        {
            get => _sideViewRotation;
            set => SetProperty(ref _sideViewRotation, value);
        }

        #endregion
    }
}
