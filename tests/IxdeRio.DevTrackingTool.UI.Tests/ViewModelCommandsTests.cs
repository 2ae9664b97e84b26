/*
 * Drives the list and expense commands of a WorksheetViewModel and checks both their CanExecute
 * rules and their effects on the model. Every command acts on the view model's shared Worksheet or
 * selected day, so each step builds on the last. A list or report must be created before items can
 * be added, and deletes need an item to remove.
 */
using System;
using System.Collections.ObjectModel;
using IxdeRio.DevTrackingTool.UI.Models;
using IxdeRio.DevTrackingTool.UI.ViewModels;
using Xunit;

namespace IxdeRio.DevTrackingTool.UI.Tests
{
    public class ViewModelCommandsTests
    {
        [Fact]
        public void ProjectsAndCustomersLists_AreCreatedAddedToAndDeletedFrom()
        {
            var viewModel = new WorksheetViewModel();
            // Null lists put both list view models into the state where a list must be created
            // first.
            viewModel.Worksheet.Projects = null;
            viewModel.Worksheet.Customers = null;
            ProjectsListViewModel projects = viewModel.ProjectsListViewModel;
            CustomersListViewModel customers = viewModel.CustomersListViewModel;

            // Adding is disabled while there is no list.
            Assert.False(projects.AddProjectCommand.CanExecute(null));
            projects.CreateProjectsListCommand.Execute(null);
            // Once the list exists it cannot be created again.
            Assert.False(projects.CreateProjectsListCommand.CanExecute(null));
            projects.AddProjectCommand.Execute(null);
            projects.AddProjectCommand.Execute(null);
            Project first = viewModel.Worksheet.Projects[0];
            // Delete takes the item to remove as its parameter; with null there is nothing to
            // delete.
            Assert.False(projects.DeleteSelectedProjectCommand.CanExecute(null));
            projects.DeleteSelectedProjectCommand.Execute(first);
            Assert.DoesNotContain(first, viewModel.Worksheet.Projects);
            Assert.Single(viewModel.Worksheet.Projects);

            Assert.False(customers.AddCustomerCommand.CanExecute(null));
            customers.CreateCustomersListCommand.Execute(null);
            customers.AddCustomerCommand.Execute(null);
            customers.AddCustomerCommand.Execute(null);
            Customer second = viewModel.Worksheet.Customers[1];
            Assert.False(customers.DeleteSelectedCustomerCommand.CanExecute(null));
            Assert.True(customers.DeleteSelectedCustomerCommand.CanExecute(second));
            customers.DeleteSelectedCustomerCommand.Execute(second);
            Assert.DoesNotContain(second, viewModel.Worksheet.Customers);
            Assert.Single(viewModel.Worksheet.Customers);
            // The list changes above have marked the worksheet dirty.
            Assert.True(viewModel.Worksheet.IsDirty);
        }

        [Fact]
        public void ExpensesReport_TotalFollowsAddDeleteAndAmountChanges()
        {
            var viewModel = new WorksheetViewModel();
            ExpensesReportViewModel expenses = viewModel.ExpensesReportViewModel;
            // No day is selected yet, so there is no day to attach a report to.
            Assert.False(expenses.CreateReportForCurrentDayCommand.CanExecute(null));
            viewModel.SelectedDay = new DateTime(2026, 3, 2);

            // Adding an expense needs a report on the selected day.
            Assert.False(expenses.AddExpenseCommand.CanExecute(null));
            expenses.CreateReportForCurrentDayCommand.Execute(null);
            ExpenseReport report = viewModel.SelectedTrackingDay.ExpenseReport;
            expenses.AddExpenseCommand.Execute(null);
            expenses.AddExpenseCommand.Execute(null);
            report.Expenses[0].Amount = 10m;
            report.Expenses[1].Amount = 2.5m;
            // TotalExpense follows each Amount change: 10 + 2.5 = 12.5, then 10 + 4 = 14.
            Assert.Equal(12.5m, report.TotalExpense);
            report.Expenses[1].Amount = 4m;
            Assert.Equal(14m, report.TotalExpense);

            Assert.False(expenses.DeleteSelectedExpenseCommand.CanExecute(null));
            expenses.SelectedExpense = report.Expenses[0];
            // This delete acts on SelectedExpense rather than on a parameter; removing the 10
            // leaves 4.
            expenses.DeleteSelectedExpenseCommand.Execute(null);
            Assert.Equal(4m, report.TotalExpense);

            // A day's report is not replaced while it exists; a new list of expenses is followed too.
            Assert.False(expenses.CreateReportForCurrentDayCommand.CanExecute(null));
            report.Expenses = new ObservableCollection<Expense>();
            report.Expenses.Add(new Expense(report) { Amount = 3m });
            // The total now follows the new collection and its single expense of 3.
            Assert.Equal(3m, report.TotalExpense);

            expenses.ClearReportCommand.Execute(null);
            Assert.Null(viewModel.SelectedTrackingDay.ExpenseReport);
            // With the report gone there is nothing left to clear.
            Assert.False(expenses.ClearReportCommand.CanExecute(null));
        }
    }
}
