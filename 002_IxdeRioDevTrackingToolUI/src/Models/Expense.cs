/*
 * Holds one line of a day's expense report: its kind, description and amount. Each setter raises
 * PropertyChanged with the matching name constant and marks the open worksheet dirty. An amount
 * change also asks the owning report to update its total. The owner comes either from the
 * constructor or from SetOwner, which TrackingDay.SetOwner calls for every expense.
 */
using System;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Represents the kinds of expense.
    /// </summary>
    public enum ExpenseType
    {
        NotSpecified,
        HighwayTickets,
        Accomodation,
        Meal,
        Fuel
    }

    /// <summary>
    /// Represents an expense of an expense report.
    /// </summary>
    [Serializable]
    public class Expense : WorksheetItem
    {
        #region Property Names
        public const string ExpenseTypePropertyName = "ExpenseType";
        public const string DescriptionPropertyName = "Description";
        public const string AmountPropertyName = "Amount";
        #endregion

        #region Private Fields
        private ExpenseReport owner;
        private ExpenseType expenseType;
        private string description;
        private decimal amount;
        #endregion

        public Expense()
        {
        }

        public Expense(ExpenseReport owner)
        {
            this.owner = owner;
        }

        #region Properties

        public ExpenseType ExpenseType
        {
            get { return expenseType; }
            set { expenseType = value; OnPropertyChanged(ExpenseTypePropertyName); OnWorksheetItemChanged(); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; OnPropertyChanged(DescriptionPropertyName); OnWorksheetItemChanged(); }
        }

        /// <summary>
        /// Gets or sets the amount; a change updates the report's total.
        /// </summary>
        public decimal Amount
        {
            get { return amount; }
            set
            {
                amount = value;
                OnPropertyChanged(AmountPropertyName);
                OnWorksheetItemChanged();
                // With no owner, as after the parameterless constructor that serialization uses,
                // the report's total is not updated until an owner is set.
                if (owner != null)
                    owner.UpdateTotalExpense();
            }
        }

        #endregion

        /// <summary>
        /// Called by TrackingDay.SetOwner for each expense in the day's report, so that later
        /// amount changes reach the report.
        /// </summary>
        public void SetOwner(ExpenseReport owner)
        {
            this.owner = owner;
        }
    }
}
