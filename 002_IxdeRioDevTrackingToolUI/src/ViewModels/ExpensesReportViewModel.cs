/*
 * View-model for a selected tracking day's expense report, exposing commands that create the
 * report, add and delete expenses, and clear it. A shared base keeps a reference to the owning
 * WorksheetViewModel, and every command reads the owner's SelectedTrackingDay when it runs, so it
 * acts on whichever day is selected there. Each command's can-execute predicate guards its action:
 * a report can be created only when the day has none, expenses can be added and the report cleared
 * only when one exists, and deletion needs only a selected expense.
 */
using System.Windows.Input;
using IxdeRio.DevTrackingTool.UI.Models;
using IxdeRio.Wpf.Common.Commands;
using IxdeRio.Wpf.Common.Mvvm.ViewModel;
using System.Windows;

namespace IxdeRio.DevTrackingTool.UI.ViewModels
{
    /// <summary>
    /// Base for view-models that belong to a worksheet: it holds the owner given at construction
    /// and raises change notification when the owner is replaced.
    /// </summary>
    public class WorksheetChildViewModelBase : ViewModelBase
    {
        #region OwnerWorksheetViewModel

        public const string OwnerWorksheetViewModelPropertyName = "OwnerWorksheetViewModel";

        /// <summary>
        /// Writing this internal field directly changes the owner without raising PropertyChanged.
        /// </summary>
        internal WorksheetViewModel ownerWorksheetViewModel;
        public WorksheetViewModel OwnerWorksheetViewModel
        {
            get
            {
                return ownerWorksheetViewModel;
            }
            set
            {
                ownerWorksheetViewModel = value;
                OnPropertyChanged(OwnerWorksheetViewModelPropertyName);
            }
        }

        public WorksheetChildViewModelBase(WorksheetViewModel worksheetViewModel)
        {
            this.OwnerWorksheetViewModel = worksheetViewModel;
        }

        #endregion // OwnerWorksheetViewModel
    }

    public class ExpensesReportViewModel : WorksheetChildViewModelBase
    {
        #region SelectedExpenseProperty

        public const string SelectedExpensePropertyName = "SelectedExpense";
        public const string SelectedExpenseIndexPropertyName = "SelectedExpenseIndex";

        /// <summary>
        /// Plain backing fields; the setters raise PropertyChanged on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        Expense selectedExpense;
        int selectedExpenseIndex;

        public Expense SelectedExpense
        {
            get
            {
                return selectedExpense;
            }

            set
            {
                selectedExpense = value;
                OnPropertyChanged(SelectedExpensePropertyName);
            }
        }

        public int SelectedExpenseIndex
        {
            get
            {
                return selectedExpenseIndex;
            }

            set
            {
                selectedExpenseIndex = value;
                OnPropertyChanged(SelectedExpenseIndexPropertyName);
            }
        }

        #endregion // SelectedExpenseProperty

        #region ICommands

        /// <summary>
        /// Each command is built lazily on first read and cached, so every binding receives the
        /// same instance.
        /// </summary>
        private ICommand createReportForCurrentDayCommand;
        public ICommand CreateReportForCurrentDayCommand
        {
            get
            {
                if (createReportForCurrentDayCommand == null)
                {
                    createReportForCurrentDayCommand = new DelegateCommand(CreateReportForCurrentDay, CanCreateReportForCurrentDay);
                }
                return createReportForCurrentDayCommand;
            }
        }

        private ICommand addExpenseCommand;
        public ICommand AddExpenseCommand
        {
            get
            {
                if (addExpenseCommand == null)
                {
                    addExpenseCommand = new DelegateCommand(AddExpense, CanAddExpense);
                }
                return addExpenseCommand;
            }
        }

        private ICommand deleteSelectedExpenseCommand;
        public ICommand DeleteSelectedExpenseCommand
        {
            get
            {
                if (deleteSelectedExpenseCommand == null)
                {
                    deleteSelectedExpenseCommand = new DelegateCommand(DeleteSelectedExpense, CanDeleteSelectedExpense);
                }
                return deleteSelectedExpenseCommand;
            }
        }

        private ICommand clearReportCommand;
        public ICommand ClearReportCommand
        {
            get
            {
                if (clearReportCommand == null)
                {
                    clearReportCommand = new DelegateCommand(ClearReport, CanClearReport);
                }
                return clearReportCommand;
            }
        }

        #endregion // ICommand

        #region ctor

        public ExpensesReportViewModel(WorksheetViewModel ownerWorksheetViewModel) : base(ownerWorksheetViewModel)
        {
            
        }

        #endregion // ctor

        #region ICommands implementation

        /// <summary>
        /// Replaces the day's report with a new, empty one; the predicate below allows this only
        /// when the day has no report yet.
        /// </summary>
        private void CreateReportForCurrentDay()
        {
            OwnerWorksheetViewModel.SelectedTrackingDay.ExpenseReport = new ExpenseReport();
        }

        private bool CanCreateReportForCurrentDay()
        {
            // Example: no day selected gives false, a day that already has a report gives false,
            // and only a day without one gives true.
            var isSelectedTrackingDayNotNull = (OwnerWorksheetViewModel.SelectedTrackingDay != null);
            return isSelectedTrackingDayNotNull && OwnerWorksheetViewModel.SelectedTrackingDay.ExpenseReport == null;
        }

        private void AddExpense()
        {
            var report = OwnerWorksheetViewModel.SelectedTrackingDay.ExpenseReport;
            // The expense is given its parent report when constructed, then appended to that
            // report's list.
            var expense = new Expense(report);
            report.Expenses.Add(expense);
        }

        private bool CanAddExpense()
        {
            // The && short-circuit avoids reading ExpenseReport when no day is selected.
            bool isSelectedTrackingDayNotNull = (OwnerWorksheetViewModel.SelectedTrackingDay != null);
            bool isExpenseReportNotNull = isSelectedTrackingDayNotNull && (OwnerWorksheetViewModel.SelectedTrackingDay.ExpenseReport != null);
            return isSelectedTrackingDayNotNull && isExpenseReportNotNull;
        }

        private void DeleteSelectedExpense()
        {
            // IndexOf returns -1 when the selected expense is not in the current report, for
            // example after the report was replaced, and then nothing is removed.
            var index = OwnerWorksheetViewModel.SelectedTrackingDay.ExpenseReport.Expenses.IndexOf(SelectedExpense);
            if (index != -1)
            {
                OwnerWorksheetViewModel.SelectedTrackingDay.ExpenseReport.Expenses.RemoveAt(index);
            }
        }

        /// <summary>
        /// Depends only on SelectedExpense being non-null.
        /// </summary>
        private bool CanDeleteSelectedExpense()
        {
            bool isSelectedExpenseNotNull = (SelectedExpense != null);
            return isSelectedExpenseNotNull;
        }

        private void ClearReport()
        {
            // Dropping the report enables report creation again and disables adding and clearing.
            OwnerWorksheetViewModel.SelectedTrackingDay.ExpenseReport = null;
        }

        private bool CanClearReport()
        {
            // Same test as CanAddExpense: a day must be selected and must already have a report.
            bool isSelectedTrackingDayNotNull = (OwnerWorksheetViewModel.SelectedTrackingDay != null);
            bool isExpenseReportNotNull = isSelectedTrackingDayNotNull && (OwnerWorksheetViewModel.SelectedTrackingDay.ExpenseReport != null);
            return isSelectedTrackingDayNotNull && isExpenseReportNotNull;
        }

        #endregion // ICommands implementation
    }
}
