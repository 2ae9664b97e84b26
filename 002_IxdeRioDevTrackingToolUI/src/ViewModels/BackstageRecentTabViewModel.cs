using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using IxdeRio.DevTrackingTool.UI.Events;
using IxdeRio.DevTrackingTool.UI.Models;
using IxdeRio.DevTrackingTool.UI.Models.Cache;
using IxdeRio.Wpf.Common.Commands;
using IxdeRio.Wpf.Common.Mvvm.ViewModel;
using IxdeRio.Core.Caching;

namespace IxdeRio.DevTrackingTool.UI.ViewModels
{
    /// <summary>
    /// Represents Recent Tab view model in Backstage.
    /// </summary>
    public class BackstageRecentTabViewModel : ViewModelBase
    {

        #region Property Names
        /// <summary>
        /// Names passed to OnPropertyChanged; they must match the property names.
        /// </summary>
        public const string RecentWorksheetsPropertyName = "RecentWorksheets";
        public const string RecentLocationsPropertyName = "RecentLocations";
        #endregion

        #region Private Fields
        private ObservableCollection<RecentWorksheet> recentWorksheets;
        private ObservableCollection<RecentLocation> recentLocations;
        private ICommand queryOpenRecentCommand;
        private ICommand queryPinRecentCommand;
        private ICommand queryOpenFromRecentLocationCommand;
        #endregion

        /// <summary>
        /// Gets or sets the list of recent worksheets.
        /// </summary>
        public ObservableCollection<RecentWorksheet> RecentWorksheets
        {
            get { return recentWorksheets; }
            set
            {
                recentWorksheets = value;
                OnPropertyChanged(RecentWorksheetsPropertyName);
                // RecentLocations is rebuilt on every non-null assignment. Assigning null leaves
                // the previous locations in place. Distinct removes duplicates only as far as
                // RecentLocation's Equals and GetHashCode treat two entries as equal.
                if (value != null)
                {
                    //Fills up the RecentLocations
                    RecentLocations = new ObservableCollection<RecentLocation>((from w in value
                                                         select new RecentLocation(w.FullPath)).Distinct().ToList());
                }
            }
        }
        /// <summary>
        /// Gets the list of recent locations from which the worksheets were opened.
        /// </summary>
        public ObservableCollection<RecentLocation> RecentLocations
        {
            get { return recentLocations; }
            set { recentLocations = value; OnPropertyChanged(RecentLocationsPropertyName); }
        }
        /// <summary>
        /// Gets the query open worksheet from recent collection command instance.
        /// </summary>
        public ICommand QueryOpenRecentCommand
        {
            get
            {
                // Commands are created on first access and cached, so every binding gets the same
                // instance.
                if (queryOpenRecentCommand == null)
                    queryOpenRecentCommand = new DelegateCommand<RecentWorksheet>(QueryOpenRecent);
                return queryOpenRecentCommand;
            }
        }
        /// <summary>
        /// Gets the query pin worksheet in recent collection command instance.
        /// </summary>
        public ICommand QueryPinRecentCommand
        {
            get
            {
                if (queryPinRecentCommand == null)
                    queryPinRecentCommand = new DelegateCommand<RecentWorksheet>(QueryPinRecent);
                return queryPinRecentCommand;
            }
        }
        /// <summary>
        /// Gets the query open from a recent location command instance.
        /// </summary>
        public ICommand QueryOpenFromRecentLocationCommand
        {
            get
            {
                if (queryOpenFromRecentLocationCommand == null)
                    queryOpenFromRecentLocationCommand = new DelegateCommand<string>(QueryOpenFromRecentLocation);
                return queryOpenFromRecentLocationCommand;
            }
        }
        /// <summary>
        /// Initializes a new instance of the <b>BackstageRecentTabViewModel</b> class.
        /// </summary>
        public BackstageRecentTabViewModel()
        {
            // Reading the cache in the constructor fills RecentWorksheets before any view binds.
            LoadRecentWorksheets();
        }
        /// <summary>
        /// Refreshes model data
        /// </summary>
        public void RefreshData()
        {
            LoadRecentWorksheets();
        }
        /// <summary>
        /// Loads the recent worksheets from cache.
        /// </summary>
        private void LoadRecentWorksheets()
        {
            // The cache object itself is used without a null check, but either of its lists may be
            // null.
            DevTrackingToolCache cache = AppCacheHelper.ReadCache<DevTrackingToolCache>();
            // Pinned flags are only set when both lists exist. Entries are matched by FullPath,
            // not by reference. When PinnedWorksheets is null, IsPinned keeps its deserialized
            // value.
            if (cache.RecentWorksheets != null && cache.PinnedWorksheets != null)
                foreach (RecentWorksheet worksheet in cache.RecentWorksheets)
                    worksheet.IsPinned = cache.PinnedWorksheets.Any(w => w.FullPath == worksheet.FullPath);
            // OrderByDescending is stable, so pinned entries come first and each group keeps its
            // cache order: [A, B(pinned), C] becomes [B, A, C].
            RecentWorksheets = cache.RecentWorksheets == null ? null :
                new ObservableCollection<RecentWorksheet>(cache.RecentWorksheets.OrderByDescending(w => w.IsPinned));
        }
        /// <summary>
        /// Publishes a request to open a worksheet from recent collection.
        /// </summary>
        /// <param name="recentWorksheet">recent worksheet object instance.</param>
        private void QueryOpenRecent(RecentWorksheet recentWorksheet)
        {
            //Request MainViewModel to open the worksheet from recent collection.
            App.EventAggregator.GetEvent<QueryRecentWorksheetOpenEvent>().Publish(recentWorksheet);
        }
        /// <summary>
        /// Queries model to pin a worksheet in recent collection.
        /// </summary>
        /// <param name="recentWorksheet">recent worksheet object instance.</param>
        private void QueryPinRecent(RecentWorksheet recentWorksheet)
        {
            // Toggles the pin according to the current IsPinned flag, writing the change straight
            // to the cache.
            if (recentWorksheet.IsPinned)
                AppCacheHelper.DeleteEntry<RecentWorksheet, DevTrackingToolCache>(DevTrackingToolCache.PinnedWorksheetsPropertyName, recentWorksheet);
            else
                AppCacheHelper.AddEntry<RecentWorksheet, DevTrackingToolCache>(DevTrackingToolCache.PinnedWorksheetsPropertyName, recentWorksheet);
            // Reloading from the cache replaces RecentWorksheets and RecentLocations, so the pin
            // flags and ordering reflect the change.
            RefreshData();
        }
        /// <summary>
        /// Publishes a request to open worksheets from a recent location.
        /// </summary>
        /// <param name="recentLocation">recent location containing multiple recent worksheets.</param>
        private void QueryOpenFromRecentLocation(string recentLocation)
        {
            //Request MainViewModel to open worksheets from recent location...
            App.EventAggregator.GetEvent<QueryOpenWorksheetFromRecentLocationEvent>().Publish(recentLocation);
        }
    }
}
