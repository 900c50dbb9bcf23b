/*
 * Shared base for the sensor detail pages that pair an HTML chart with a list of logged events. A
 * derived page owns a ChartDataModel, and each of the four navigation commands calls an abstract
 * method that the page implements by moving or zooming that model and then redrawing. After each
 * redraw the page calls MarkChartAreaInList to flag list rows outside the chart window. It then
 * calls NavigationUpdate to copy the model's window, label and button states into the bound
 * properties, which can raise ScrollToStartPosition so the view scrolls the list.
 */
using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.Services;
using EldaDor.ViewModels.Items;

using Xamarin.Forms;

using System;
using System.Collections.Generic;

#nullable disable

namespace EldaDor.ViewModels.Pages
{
    public abstract class SensorDetailsItemsViewModelBase : CommonViewModel
    {
        /// <summary>
        /// Raised with the first in-window list row so the view can scroll it to the top; with no
        /// subscriber nothing happens.
        /// </summary>
        public event Action<ListItemViewModelBase> ScrollToStartPosition;

        /// <summary>
        /// The three star lengths split the navigation bar into before, inside and after the chart
        /// window; the 0/100/0 defaults show the whole bar as visible until the first
        /// NavigationUpdate.
        /// </summary>
        private GridLength _leadingSpace = new GridLength(0, GridUnitType.Star);
        public GridLength LeadingSpace
        {
            get => _leadingSpace;
            private set => SetProperty(ref _leadingSpace, value);
        }

        private GridLength _visibleSpace = new GridLength(100, GridUnitType.Star);
        public GridLength VisibleSpace
        {
            get => _visibleSpace;
            private set => SetProperty(ref _visibleSpace, value);
        }

        private GridLength _trailingSpace = new GridLength(0, GridUnitType.Star);
        public GridLength TrailingSpace
        {
            get => _trailingSpace;
            private set => SetProperty(ref _trailingSpace, value);
        }
        
        /// <summary>
        /// Chart dimensions are forwarded from HtmlChartHelper for binding in the view.
        /// </summary>
        public double NavigationHeight => HtmlChartHelper.NavigationHeight;
        public double ChartHeight => HtmlChartHelper.ChartHeight;
        public double ChartWidth => HtmlChartHelper.ChartWidth;

        private string _currentTimespan;
        public string CurrentTimespan
        {
            get => _currentTimespan;
            set => SetProperty(ref _currentTimespan, value);
        }

        public Command ChartTimespanPrevCommand { get; }
        public Command ChartTimespanZoomOutCommand { get; }
        public Command ChartTimespanZoomInCommand { get; }
        public Command ChartTimespanNextCommand { get; }

        private bool _chartTimespanPrevEnabled;
        public bool ChartTimespanPrevEnabled
        {
            get => _chartTimespanPrevEnabled;
            set => SetProperty(ref _chartTimespanPrevEnabled, value);
        }

        private bool _chartTimespanZoomOutEnabled;
        public bool ChartTimespanZoomOutEnabled
        {
            get => _chartTimespanZoomOutEnabled;
            set => SetProperty(ref _chartTimespanZoomOutEnabled, value);
        }

        private bool _chartTimespanZoomInEnabled;
        public bool ChartTimespanZoomInEnabled
        {
            get => _chartTimespanZoomInEnabled;
            set => SetProperty(ref _chartTimespanZoomInEnabled, value);
        }

        private bool _chartTimespanNextEnabled;
        public bool ChartTimespanNextEnabled
        {
            get => _chartTimespanNextEnabled;
            set => SetProperty(ref _chartTimespanNextEnabled, value);
        }
        
        private string _chartAsHtmlString;
        public string ChartAsHtmlString
        {
            // Returns an empty string rather than null before any chart has been built.
            get => _chartAsHtmlString ?? string.Empty;
            set => SetProperty(ref _chartAsHtmlString, value);
        }

        protected readonly SensorDetailsModel SensorDetails;
        protected readonly IHtmlChartService HtmlChartService;

        protected SensorDetailsItemsViewModelBase(SensorDetailsModel sensorDetails)
        {
            SensorDetails = sensorDetails;
            // The chart service comes from the app's service locator; the commands bind to
            // abstract methods, so each call reaches the derived page's override.
            HtmlChartService = App.GetService<IHtmlChartService>();

            ChartTimespanPrevCommand = new Command(ChartTimespanPrevExecute);
            ChartTimespanZoomOutCommand = new Command(ChartTimespanZoomOutExecute);
            ChartTimespanZoomInCommand = new Command(ChartTimespanZoomInExecute);
            ChartTimespanNextCommand = new Command(ChartTimespanNextExecute);
        }

        protected abstract void ChartTimespanNextExecute();

        protected abstract void ChartTimespanZoomInExecute();

        protected abstract void ChartTimespanZoomOutExecute();

        protected abstract void ChartTimespanPrevExecute();

        void ScrollItemToListTop(ListItemViewModelBase item)
        {
            ScrollToStartPosition?.Invoke(item);
        }

        /// <summary>
        /// Called after every redraw. Star lengths are proportional, so model spaces of 20, 30 and
        /// 50 give the visible band 30% of the bar width, whatever units the model uses.
        /// </summary>
        protected void NavigationUpdate(ChartDataModel chartDataModel,
                                        bool scrollList,
                                        ListItemViewModelBase topListItem)
        {
            LeadingSpace = new GridLength(chartDataModel.LeadingSpace, GridUnitType.Star);
            VisibleSpace = new GridLength(chartDataModel.VisibleSpace, GridUnitType.Star);
            TrailingSpace = new GridLength(chartDataModel.TrailingSpace, GridUnitType.Star);

            CurrentTimespan = chartDataModel.ChartCurrentTimespanString;

            ChartTimespanPrevEnabled = chartDataModel.ChartTimespanPrevExecutable;
            ChartTimespanZoomOutEnabled = chartDataModel.ChartTimespanZoomOutExecutable;
            ChartTimespanZoomInEnabled = chartDataModel.ChartTimespanZoomInExecutable;
            ChartTimespanNextEnabled = chartDataModel.ChartTimespanNextExecutable;

            // Scrolling is skipped when the caller passes false or when no row falls inside the
            // window.
            if (topListItem == null || scrollList == false) return;
            ScrollItemToListTop(topListItem);
        }

        /// <summary>
        /// Flags each row as shown or not shown in the chart and returns the first shown row in
        /// enumeration order, or null when none is shown or the list is empty.
        /// </summary>
        protected static ListItemViewModelBase MarkChartAreaInList(IEnumerable<ListItemViewModelBase> itemsList,
                                                                   DateTime startTimestamp,
                                                                   DateTime endTimestamp)
        {
            ListItemViewModelBase firstVisibleListItem = null;
            foreach (var itemInList in itemsList)
            {
                // The window is half-open: with start 10:00 and end 11:00, a row at 10:00 is shown
                // but one at 11:00 is not.
                if (startTimestamp <= itemInList.DateTime && itemInList.DateTime < endTimestamp)
                {
                    itemInList.IsNotShownInChart = false;
                    // Keeps only the first match; later matches still get their flag set.
                    firstVisibleListItem ??= itemInList;
                }
                else
                {
                    itemInList.IsNotShownInChart = true;
                }
            }

            return firstVisibleListItem;
        }
    }
}
