/*
 * Main window state for the tracking tool, switching between the backstage menu and one open
 * worksheet. Setting WorksheetViewModel is the switch: null shows the backstage and hides the
 * worksheet command bar, while a non-null value shows the worksheet. New, Open, Open Recent and
 * Exit all first go through CloseWorksheet, which offers to save a dirty worksheet and reports a
 * refusal through CancelEventArgs.Cancel; callers abort when it is set. Successful opens and saves
 * record the file under the "RecentWorksheets" cache key and refresh the recent tab. The
 * constructor subscribes to event-aggregator requests for opening a recent file or a recent
 * folder.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using IxdeRio.Core.Caching;
using IxdeRio.Core.Xml;
using IxdeRio.DevTrackingTool.UI.Events;
using IxdeRio.DevTrackingTool.UI.Models;
using IxdeRio.DevTrackingTool.UI.Models.Cache;
using IxdeRio.Wpf.Common.Commands;
using IxdeRio.Wpf.Common.Mvvm.ViewModel;
using IxdeRio.Wpf.Controls.Windows;

namespace IxdeRio.DevTrackingTool.UI.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Dialog filter in the "description | pattern" form, shared by the Open and Save As
        /// dialogs.
        /// </summary>
        public const string WorksheetsExtensionFilter = "DWS Files (*.dws) | *.dws";

        public const string IsBackstageOpenPropertyName = "IsBackstageOpen";
        private bool isBackstageOpen;
        /// <summary>
        /// Like the other properties here, the setter raises change notification even when the
        /// value does not change.
        /// </summary>
        public bool IsBackstageOpen
        {
            get { return isBackstageOpen; }
            set
            {
                isBackstageOpen = value;
                OnPropertyChanged(IsBackstageOpenPropertyName);
            }
        }

        public const string CurrentBackstageTabPropertyName = "CurrentBackstageTab";
        private Entities.BackstageTab currentBackstageTab;
        public Entities.BackstageTab CurrentBackstageTab
        {
            get { return currentBackstageTab; }
            set
            {
                currentBackstageTab = value;
                OnPropertyChanged(CurrentBackstageTabPropertyName);
            }
        }

        public const string BackstageRecentTabViewModelPropertyName = "BackstageRecentTabViewModel";
        private BackstageRecentTabViewModel backstageRecentTabViewModel;
        /// <summary>
        /// Created lazily on first read, and that path raises no change notification; every later
        /// caller of RefreshData uses this same instance.
        /// </summary>
        public BackstageRecentTabViewModel BackstageRecentTabViewModel
        {
            get
            {
                if (backstageRecentTabViewModel == null)
                    backstageRecentTabViewModel = new BackstageRecentTabViewModel();
                return backstageRecentTabViewModel;
            }
            set
            {
                backstageRecentTabViewModel = value;
                OnPropertyChanged(BackstageRecentTabViewModelPropertyName);
            }
        }

        public const string WorksheetViewModelPropertyName = "WorksheetViewModel";
        private WorksheetViewModel worksheetViewModel;
        /// <summary>
        /// Besides storing the value, the setter drives the whole UI mode, so assigning null is how
        /// a worksheet is closed and assigning an instance is how one is shown.
        /// </summary>
        public WorksheetViewModel WorksheetViewModel
        {
            get { return worksheetViewModel; }
            set
            {
                worksheetViewModel = value;
                OnPropertyChanged(WorksheetViewModelPropertyName);

                if (value == null)
                {
                    WorksheetCommandBarVisibility = Visibility.Collapsed;
                    CurrentBackstageTab = Entities.BackstageTab.Backstage;
                    IsBackstageOpen = true;
                }
                else
                {
                    WorksheetCommandBarVisibility = Visibility.Visible;
                    CurrentBackstageTab = Entities.BackstageTab.Worksheet;
                    IsBackstageOpen = false;
                }
            }
        }

        public const string WorksheetCommandBarVisibilityPropertyName = "WorksheetCommandBarVisibility";
        /// <summary>
        /// The nullable backing field makes the getter report Collapsed until the first assignment.
        /// </summary>
        private Visibility? worksheetCommandBarVisibility;
        public Visibility WorksheetCommandBarVisibility
        {
            get { return worksheetCommandBarVisibility.HasValue ? worksheetCommandBarVisibility.Value : Visibility.Collapsed; }
            set
            {
                worksheetCommandBarVisibility = value;
                OnPropertyChanged(WorksheetCommandBarVisibilityPropertyName);
            }
        }

        private ICommand createNewWorksheetCommand;
        /// <summary>
        /// Each command below is created on first read and then cached, so bindings always receive
        /// the same instance.
        /// </summary>
        public ICommand CreateNewWorksheetCommand
        {
            get
            {
                if (createNewWorksheetCommand == null)
                {
                    createNewWorksheetCommand = new DelegateCommand(() => NewWorksheet(), () => true);
                }
                return createNewWorksheetCommand;
            }
        }

        public const string BackstageNewDocumentNamePropertyName = "BackstageNewDocumentName";
        private string backstageNewDocumentName;
        public string BackstageNewDocumentName
        {
            get { return backstageNewDocumentName; }
            set
            {
                backstageNewDocumentName = value;
                OnPropertyChanged(BackstageNewDocumentNamePropertyName);
            }
        }

        private ICommand openWorksheetCommand;
        public ICommand OpenWorksheetCommand
        {
            get
            {
                if (openWorksheetCommand == null)
                {
                    openWorksheetCommand = new DelegateCommand(() => OpenWorksheet(), () => true);
                }
                return openWorksheetCommand;
            }
        }

        private ICommand saveActiveWorksheetCommand;
        public ICommand SaveActiveWorksheetCommand
        {
            get
            {
                if (saveActiveWorksheetCommand == null)
                {
                    // Save is enabled only while a worksheet is open and has unsaved changes.
                    saveActiveWorksheetCommand = new DelegateCommand(() => SaveActiveWorksheet(), () => CanSaveWorksheet());
                }
                return saveActiveWorksheetCommand;
            }
        }

        private ICommand saveActiveWorksheetAsCommand;
        public ICommand SaveActiveWorksheetAsCommand
        {
            get
            {
                if (saveActiveWorksheetAsCommand == null)
                {
                    saveActiveWorksheetAsCommand = new DelegateCommand(() => SaveActiveWorksheetAs(), () => CanSaveWorksheetAs());
                }
                return saveActiveWorksheetAsCommand;
            }
        }

        private ICommand closeActiveWorksheetCommand;
        public ICommand CloseActiveWorksheetCommand
        {
            get
            {
                if (closeActiveWorksheetCommand == null)
                {
                    // The parameter is typed CancelEventArgs so that a caller can pass one in;
                    // CanCloseWorksheet ignores it and depends only on whether a worksheet is
                    // open.
                    closeActiveWorksheetCommand = new DelegateCommand<CancelEventArgs>((e) => CloseActiveWorksheet(e), (e) => CanCloseWorksheet(e));
                }
                return closeActiveWorksheetCommand;
            }
        }

        private ICommand exitCommand;
        public ICommand ExitCommand
        {
            get
            {
                if (exitCommand == null)
                {
                    // With a CancelEventArgs parameter, ExitApplication only closes the worksheet
                    // and reports a refusal through Cancel. With a null parameter, it shuts the
                    // application down itself.
                    exitCommand = new DelegateCommand<CancelEventArgs>((e) => ExitApplication(e), (e) => true);
                }
                return exitCommand;
            }
        }

        /// <summary>
        /// Set only by OpenFromRecentLocation and never cleared, so later Open dialogs also start
        /// in that folder.
        /// </summary>
        private string initialDirectory;

        public MainViewModel()
            : base()
        {
            // Initializes backstage menu data.
            CurrentBackstageTab = Entities.BackstageTab.Backstage;
            IsBackstageOpen = true;

            // Subscribe various events.
            App.EventAggregator.GetEvent<QueryRecentWorksheetOpenEvent>().Subscribe(OpenRecentWorksheet);
            // The two handlers are called when another part of the UI publishes these events; this
            // view model never unsubscribes.
            App.EventAggregator.GetEvent<QueryOpenWorksheetFromRecentLocationEvent>().Subscribe(OpenFromRecentLocation);
        }

        /// <summary>
        /// cancelEvent stays null when no worksheet is open, so the check below lets a new
        /// worksheet start directly. When a worksheet is open, the new one starts only if
        /// CloseWorksheet left Cancel false.
        /// </summary>
        private void NewWorksheet()
        {
            // If currently open worksheet should be closed.
            CancelEventArgs cancelEvent = null;
            if (CanCloseWorksheet())
            {
                cancelEvent = new CancelEventArgs();
                cancelEvent.Cancel = false;
                CloseWorksheet(cancelEvent);
            }

            if (cancelEvent == null || cancelEvent.Cancel == false)
            {
                InitWorksheet();
            }
        }

        /// <summary>
        /// Presents the Open dialog to the user so that she could choose a file to open.
        /// </summary>
        private void OpenWorksheet()
        {
            // The dialog is shown before the current worksheet is closed, so dismissing the dialog
            // leaves the open worksheet untouched.
            Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();

            // Initialize the dialog properties.
            openFileDlg.Filter = WorksheetsExtensionFilter;
            if (initialDirectory != null)
                openFileDlg.InitialDirectory = initialDirectory;
            else
            {
                // Without a remembered folder, the dialog starts in the user's Personal
                // (Documents) folder when that path is available.
                var myDocFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                if (!String.IsNullOrEmpty(myDocFolder))
                    openFileDlg.InitialDirectory = myDocFolder;
            }

            // Display OpenFileDialog by calling ShowDialog method.
            bool? result = openFileDlg.ShowDialog();

            // If a file was chosen then open it.
            if (result.HasValue && result.Value)
            {
                // If there is a currently open worksheet then close it.
                if (CanCloseWorksheet())
                {
                    // If the user cancels the save prompt, the current worksheet stays and the
                    // chosen file is not opened.
                    CancelEventArgs cancelEvent = new CancelEventArgs();
                    CloseWorksheet(cancelEvent);
                    if (cancelEvent.Cancel)
                        return;
                }
                OpenDesiredFile(openFileDlg.FileName);
            }
        }

        /// <summary>
        /// Opens the specified worksheet.
        /// </summary>
        /// <param name="recentWorksheet"></param>
        private void OpenRecentWorksheet(RecentWorksheet recentWorksheet)
        {
            // For a missing file, only a Yes answer removes the entry from the cache and refreshes
            // the list; No and Cancel leave it in place.
            if (!System.IO.File.Exists(recentWorksheet.FullPath))
            {
                MessageBoxResult result = ModalDialog.ShowMessage("Dev Tracking Tool",
                    "The requested item no longer exists at the specified location.\r\nDo you want to remove it from list?",
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                switch (result)
                {
                    case MessageBoxResult.Yes:
                        AppCacheHelper.DeleteEntry<RecentWorksheet, DevTrackingToolCache>("RecentWorksheets", recentWorksheet);
                        this.BackstageRecentTabViewModel.RefreshData();
                        break;
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        break;
                }
            }
            else
            {
                // If there is another worksheet open then close it, asking to save it first.
                if (!IsWorksheetAlreadyOpen(recentWorksheet.FullPath) && CanCloseWorksheet())
                {
                    CancelEventArgs cancelEvent = new CancelEventArgs();
                    CloseWorksheet(cancelEvent);
                    if (cancelEvent.Cancel)
                        return;
                }
                OpenDesiredFile(recentWorksheet.FullPath);
            }
        }

        private void OpenFromRecentLocation(string recentLocation)
        {
            if (!System.IO.Directory.Exists(recentLocation))
            {
                ModalDialog.ShowMessage("Dev Tracking Tool", "This location no longer exists.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                // The folder is remembered before the Open dialog is shown, so the dialog starts
                // there.
                initialDirectory = recentLocation;
                OpenWorksheet();
            }
        }

        #region Save command.

        /// <summary>
        /// Saves the currently active worksheet (if there is any).
        /// </summary>
        private void SaveActiveWorksheet()
        {
            // Assumes a worksheet is open, as the Save command's CanExecute requires. A worksheet
            // with a path is written in place, while one without a path goes through Save As.
            TrackingWorksheet worksheet = this.WorksheetViewModel.Worksheet;
            if (!String.IsNullOrEmpty(worksheet.PhysicalPath))
            {
                XmlHelper.SaveXmlEntity(worksheet, worksheet.PhysicalPath);
                worksheet.IsDirty = false;

                // Add the saved worksheet in cache key for recent worksheets.
                RecentWorksheet recentWorksheet = new RecentWorksheet(worksheet.PhysicalPath);
                // Adding to the recent list happens only in this direct-save branch;
                // SaveActiveWorksheetAs records its own entry.
                AppCacheHelper.AddEntry<RecentWorksheet, DevTrackingToolCache>("RecentWorksheets", recentWorksheet);
            }
            else
            {
                SaveActiveWorksheetAs();
            }

            // Refresh data in backstage recent tab.
            this.BackstageRecentTabViewModel.RefreshData();
        }

        private bool CanSaveWorksheet()
        {
            return (this.WorksheetViewModel != null && this.WorksheetViewModel.Worksheet.IsDirty);
        }

        /// <summary>
        /// Saves currently active worksheet under a different name.
        /// </summary>
        private void SaveActiveWorksheetAs()
        {
            // The dialog is pre-filled with the current path when there is one.
            TrackingWorksheet worksheet = this.WorksheetViewModel.Worksheet;

            Microsoft.Win32.SaveFileDialog saveFileDlg = new Microsoft.Win32.SaveFileDialog();
            if (!String.IsNullOrEmpty(worksheet.PhysicalPath))
                saveFileDlg.FileName = worksheet.PhysicalPath;
            saveFileDlg.Filter = WorksheetsExtensionFilter;

            // Display SaveFileDialog by calling ShowDialog method.
            bool? result = saveFileDlg.ShowDialog();

            // If a file was chosen then save worksheet.
            if (result.HasValue && result.Value)
            {
                // Path and title are both taken from the chosen file, so saving as "Week 12.dws"
                // retitles the worksheet "Week 12". Clearing IsDirty only on this branch means a
                // dismissed dialog leaves the worksheet dirty, and CloseWorksheet relies on that.
                worksheet.PhysicalPath = saveFileDlg.FileName;
                worksheet.Title = System.IO.Path.GetFileNameWithoutExtension(worksheet.PhysicalPath);
                XmlHelper.SaveXmlEntity(worksheet, saveFileDlg.FileName);
                worksheet.IsDirty = false;

                // Add the saved worksheet in cache key for recent worksheets.
                RecentWorksheet recentWorksheet = new RecentWorksheet(worksheet.PhysicalPath);
                AppCacheHelper.AddEntry<RecentWorksheet, DevTrackingToolCache>("RecentWorksheets", recentWorksheet);
            }
        }

        private bool CanSaveWorksheetAs()
        {
            return this.WorksheetViewModel != null;
        }

        #endregion


        private void CloseActiveWorksheet(CancelEventArgs e = null)
        {
            // Always passes null, so the Close command gives its caller no cancellation result.
            CloseWorksheet(null);
        }

        private bool CanCloseWorksheet(CancelEventArgs e = null)
        {
            return this.WorksheetViewModel != null;
        }

        /// <summary>
        /// Assumes a worksheet is open; callers check CanCloseWorksheet first. A clean worksheet
        /// closes at once, and a dirty one triggers a Yes/No/Cancel prompt.
        /// </summary>
        private void CloseWorksheet(CancelEventArgs e = null)
        {
            if (this.WorksheetViewModel.Worksheet.IsDirty)
            {
                // Switches to the worksheet tab before prompting.
                CurrentBackstageTab = Entities.BackstageTab.Worksheet;

                string messageText = String.Format("Do you want to save worksheet \"{0}\" before closing it?", this.WorksheetViewModel.Worksheet.Title);
                MessageBoxResult result = ModalDialog.ShowMessage("Dev Tracking Tool", messageText, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                // Example: the user answers Yes, but the worksheet has no path and the Save As
                // dialog is dismissed. IsDirty stays true, control jumps to the Cancel case, the
                // worksheet is kept and e.Cancel is set. Answering No closes it and discards the
                // changes.
                bool closeWorksheet = true;
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        SaveActiveWorksheet();
                        // Saving was cancelled (no file chosen): keep the worksheet open.
                        if (this.WorksheetViewModel.Worksheet.IsDirty)
                            goto case MessageBoxResult.Cancel;
                        break;
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        closeWorksheet = false;
                        if (e != null)
                            e.Cancel = true;
                        break;
                }

                if (closeWorksheet)
                {
                    // Assigning null goes through the property setter, which hides the command bar
                    // and reopens the backstage.
                    this.WorksheetViewModel = null;
                }
            }
            else
            {
                this.WorksheetViewModel = null;
            }
        }

        #region Functionality

        /// <summary>
        /// Initializes the worksheet.
        /// </summary>
        private void InitWorksheet()
        {
            // New worksheets fall back to the title "New Worksheet" when no name was typed. The
            // typed name is then cleared, so the next new worksheet starts blank.
            CurrentBackstageTab = Entities.BackstageTab.Worksheet;
            IsBackstageOpen = false;

            this.WorksheetViewModel = new WorksheetViewModel();
            this.WorksheetViewModel.Worksheet.Title = String.IsNullOrEmpty(BackstageNewDocumentName) ? "New Worksheet" : BackstageNewDocumentName;
            BackstageNewDocumentName = null;
            // Marked dirty from the start, so Save is enabled and closing it prompts even before
            // any edit.
            this.WorksheetViewModel.Worksheet.IsDirty = true;
            this.WorksheetViewModel.SelectedDay = DateTime.Now.Date;
        }

        /// <summary>
        /// Performs the loading of the specified worksheet.
        /// </summary>
        /// <param name="fileName">The name of the worksheet to open.</param>
        private void OpenDesiredFile(string fileName)
        {
            // An empty or null file name is ignored, and nothing changes.
            if (!String.IsNullOrEmpty(fileName))
            {
                CurrentBackstageTab = Entities.BackstageTab.Worksheet;

                // Check to see if the file is already opened.
                if (IsWorksheetAlreadyOpen(fileName))
                {
                    // The File is already open. Do not reload it.
                }
                else
                {
                    // Open the worksheet.
                    this.WorksheetViewModel = new WorksheetViewModel();

                    // We are deserializing some objects on the missing setter and we need to suppress some notifications.
                    this.WorksheetViewModel.DeactivateWorksheetChangeNotification();

                    // Change notification was turned off just before this, and is turned back on
                    // below only if the view model survives the load.
                    string worksheetTitle = System.IO.Path.GetFileNameWithoutExtension(fileName);
                    // The load result is checked for null below and treated as a failed load.
                    TrackingWorksheet worksheet = XmlHelper.LoadXmlEntity<TrackingWorksheet>(fileName);

                    // Inform the user when the file could not be loaded.
                    if (worksheet == null)
                    {
                        ModalDialog.ShowMessage("Dev Tracking Tool", "Unable to open the specified file.", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Dropping the new view model returns the UI to the backstage. Any
                        // worksheet that was open before was already closed by the caller.
                        this.WorksheetViewModel = null;
                    }
                    else
                    {
                        this.WorksheetViewModel.Worksheet = worksheet;
                        // Path and title come from the file name, not from the stored content, so
                        // "C:\x\Week 12.dws" gets the title "Week 12".
                        this.WorksheetViewModel.Worksheet.PhysicalPath = fileName;
                        this.WorksheetViewModel.Worksheet.Title = worksheetTitle;

                        // Empty Customers or Projects collections are replaced with null. For
                        // Projects, ProjectsListViewModel treats null as "no list yet", which
                        // enables its create command and disables its add command.
                        if (this.WorksheetViewModel.Worksheet.Customers.Count == 0)
                            this.WorksheetViewModel.Worksheet.Customers = null;
                        if (this.WorksheetViewModel.Worksheet.Projects.Count == 0)
                            this.WorksheetViewModel.Worksheet.Projects = null;

                        // The settings and child items are given their owner back after
                        // deserialization.
                        this.WorksheetViewModel.Worksheet.WorksheetSettings.SetOwner(this.WorksheetViewModel.Worksheet);
                        this.WorksheetViewModel.Worksheet.UpdateOwners();

                        // Reset the selection in every child tab view model!
                        this.WorksheetViewModel.SelectedWorksheetTab = 0;
                        this.WorksheetViewModel.SelectedDay = DateTime.Now.Date;

                        // Add the opened worksheet in cache key for recent worksheets.
                        RecentWorksheet recentWorksheet = new RecentWorksheet(fileName);
                        AppCacheHelper.AddEntry<RecentWorksheet, DevTrackingToolCache>("RecentWorksheets", recentWorksheet);

                        // Refresh data in backstage recent tab.
                        this.BackstageRecentTabViewModel.RefreshData();
                    }
                    if (this.WorksheetViewModel != null)
                        this.WorksheetViewModel.ActivateWorksheetChangeNotification();
                }
            }
        }

        /// <summary>
        /// Compares paths with string.Equals, which is ordinal and case-sensitive, so "C:\A.dws"
        /// and "c:\a.dws" count as different files. A worksheet that was never saved has no path
        /// and never matches.
        /// </summary>
        private bool IsWorksheetAlreadyOpen(string filename)
        {
            return (this.WorksheetViewModel != null &&
               this.WorksheetViewModel.Worksheet.PhysicalPath != null &&
               this.WorksheetViewModel.Worksheet.PhysicalPath.Equals(filename)
               );
        }
        
        /// <summary>
        /// When e is null, the application shuts down if no worksheet is open or if the open one
        /// was closed; a refused save prompt keeps it running. When e is given, this method never
        /// shuts down and only closes the worksheet, setting e.Cancel on refusal.
        /// </summary>
        private void ExitApplication(CancelEventArgs e = null)
        {
            if (CanCloseWorksheet(e))
            {
                CloseWorksheet(e);
                // The backstage Exit quits once the worksheet is closed.
                if (e == null && this.WorksheetViewModel == null)
                    Application.Current.Shutdown();
            }
            else
            {
                if (e == null)
                {
                    Application.Current.Shutdown();
                }
            }
        }

        #endregion
    }
}
