using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Represents an expense report.
    /// </summary>
    [Serializable]
    public class ExpenseReport : WorksheetItem
    {
        #region Property Names

        /// <summary>
        /// These names are passed to OnPropertyChanged and must match the property names for
        /// bindings to update.
        /// </summary>
        public const string ExpensesPropertyName = "Expenses";
        public const string TotalExpensePropertyName = "TotalExpense";
        #endregion

        #region Private Fields
        /// <summary>
        /// Not serialized. After loading, it is only restored through SetOwner.
        /// </summary>
        private TrackingWorksheet owner = null;
        private ObservableCollection<Expense> expenses = null;
        private decimal totalExpense;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the owner <b>TrackingWorksheet</b>.
        /// </summary>
        [XmlIgnore]
        public TrackingWorksheet Owner
        {
            get { return owner; }
        }
        /// <summary>
        /// Gets or sets the collection of expenses.
        /// </summary>
        [XmlArray(ElementName = "Expenses", IsNullable = true)]
        [XmlArrayItem(ElementName = "Expense", IsNullable = false, Type = typeof(Expense))]
        public ObservableCollection<Expense> Expenses
        {
            get
            {
                // Lazy creation means Expenses never returns null, so the constructor subscription
                // and the loop in UpdateTotalExpense need no null check.
                if (expenses == null)
                    expenses = new ObservableCollection<Expense>();
                return expenses;
            }
            set
            {
                // Unsubscribing from the old collection stops its changes from recalculating this
                // report's total.
                if (expenses != null)
                    expenses.CollectionChanged -= OnExpensesCollectionChanged;
                expenses = value;
                // This goes through the getter, so assigning null yields a fresh empty collection,
                // which is then subscribed.
                Expenses.CollectionChanged += OnExpensesCollectionChanged;
                // TotalExpense is not serialized, so it is recomputed whenever the list is
                // replaced.
                UpdateTotalExpense();
                OnPropertyChanged(ExpensesPropertyName);
                OnWorksheetItemChanged();
            }
        }
        /// <summary>
        /// Gets or sets the total expense.
        /// </summary>
        [XmlIgnore]
        public decimal TotalExpense
        {
            get { return totalExpense; }
            set
            {
                totalExpense = value;
                OnPropertyChanged(TotalExpensePropertyName);
            }
        }

        #endregion
        /// <summary>
        /// Initializes a new instance of the <b>ExpenseReport</b> class.
        /// </summary>
        public ExpenseReport()
        {
            //Subscibes to expenses collection changed event
            //to recalculate the total expense amount.
            Expenses.CollectionChanged += OnExpensesCollectionChanged;
        }

        /// <summary>
        /// This fires only on add, remove, replace, move or reset. Editing the Amount of an
        /// existing expense does not raise CollectionChanged.
        /// </summary>
        void OnExpensesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //Update total expense amount.
            UpdateTotalExpense();
            OnWorksheetItemChanged();
        }
        /// <summary>
        /// Sets the owner worksheet.
        /// </summary>
        /// <param name="owner">TrackingWorksheet object instance.</param>
        public void SetOwner(TrackingWorksheet owner)
        {
            this.owner = owner;
            if (owner != null)
            {
                // The total is not persisted, so attaching to an owner, for example after loading,
                // rebuilds it.
                UpdateTotalExpense();
            }
        }
        /// <summary>
        /// Updates the total expense.
        /// </summary>
        public void UpdateTotalExpense()
        {
            // An empty list gives 0. Decimal addition keeps cents exact: 12.50 + 7.25 = 19.75.
            decimal totalExpense = 0;
            foreach (Expense expense in this.Expenses)
            {
                totalExpense += expense.Amount;
            }

            TotalExpense = totalExpense;
        }
    }

}
