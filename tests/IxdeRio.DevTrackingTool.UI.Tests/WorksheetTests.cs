/*
 * Saves worksheets to XML, loads them back, and checks their data, their owner links and the dirty
 * flag; it also checks how a day's summary is computed from its tasks. Open mirrors the load:
 * change notification is switched off while the worksheet is swapped in and relinked to its
 * owners, then switched back on. Loading therefore leaves the worksheet clean, while later edits
 * mark it dirty. Selecting a date, with or without a time of day, finds or creates that date's
 * TrackingDay.
 */
using System;
using System.IO;
using System.Linq;
using IxdeRio.Core.Xml;
using IxdeRio.DevTrackingTool.UI.Models;
using IxdeRio.DevTrackingTool.UI.ViewModels;
using Xunit;

// The program has one open worksheet at a time, which its items' changes mark dirty: the tests run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdeRio.DevTrackingTool.UI.Tests
{
    public class WorksheetTests
    {
        /// <summary>
        /// Builds a task from start and end clock times on the same day.
        /// </summary>
        static TrackingTask Task(string description, int startHour, int startMinute, int endHour, int endMinute)
        {
            return new TrackingTask { Description = description, StartTime = new TimeSpan(startHour, startMinute, 0), EndTime = new TimeSpan(endHour, endMinute, 0) };
        }

        // Loads a worksheet as MainViewModel.OpenDesiredFile does.
        static WorksheetViewModel Open(string file)
        {
            var viewModel = new WorksheetViewModel();
            // Turned off first, so setting Worksheet and the lists below does not mark the loaded
            // worksheet dirty.
            viewModel.DeactivateWorksheetChangeNotification();
            viewModel.Worksheet = XmlHelper.LoadXmlEntity<TrackingWorksheet>(file);
            // A list saved empty becomes null again, so a worksheet saved without lists opens with
            // lists still to be created.
            if (viewModel.Worksheet.Customers.Count == 0) viewModel.Worksheet.Customers = null;
            if (viewModel.Worksheet.Projects.Count == 0) viewModel.Worksheet.Projects = null;
            // Relinks the settings and the items to the worksheet that owns them, so edits reach
            // totals, summaries and the dirty flag, as the end of the first test checks.
            viewModel.Worksheet.WorksheetSettings.SetOwner(viewModel.Worksheet);
            viewModel.Worksheet.UpdateOwners();
            viewModel.SelectedDay = new DateTime(2026, 3, 2);
            // Turned on only once loading is complete, so the worksheet starts clean.
            viewModel.ActivateWorksheetChangeNotification();
            return viewModel;
        }

        [Fact]
        public void Worksheet_SavedAndOpenedAgain_RestoresItsDataAndOwners()
        {
            var viewModel = new WorksheetViewModel();
            viewModel.Worksheet.Projects.Add(new Project { Name = "Tracker" });
            viewModel.Worksheet.Customers.Add(new Customer { Name = "ACME" });
            viewModel.Worksheet.WorksheetSettings.CurrencyCultureName = "it-IT";
            // The time of day plays no part in picking the TrackingDay; one day is created for
            // that date.
            viewModel.SelectedDay = new DateTime(2026, 3, 2, 15, 30, 0);
            viewModel.SelectedTrackingDay.Tasks.Add(Task("coding", 9, 0, 13, 0));
            viewModel.SelectedTrackingDay.Tasks.Add(Task("review", 14, 0, 15, 30));
            viewModel.SelectedTrackingDay.Tasks[1].Project = "Tracker";
            // The same commands a user would run: create the day's report, then add one expense to
            // it.
            viewModel.ExpensesReportViewModel.CreateReportForCurrentDayCommand.Execute(null);
            viewModel.ExpensesReportViewModel.AddExpenseCommand.Execute(null);
            viewModel.SelectedTrackingDay.ExpenseReport.Expenses[0].Amount = 12.5m;
            viewModel.SelectedTrackingDay.ExpenseReport.Expenses[0].ExpenseType = ExpenseType.Meal;

            string file = Path.GetTempFileName();
            Assert.True(XmlHelper.SaveXmlEntity(viewModel.Worksheet, file));
            var opened = Open(file);
            File.Delete(file);

            TrackingWorksheet worksheet = opened.Worksheet;
            Assert.False(worksheet.IsDirty);
            Assert.Equal("Tracker", worksheet.Projects.Single().Name);
            Assert.Equal("ACME", worksheet.Customers.Single().Name);
            Assert.Equal("it-IT", worksheet.WorksheetSettings.CurrencyCultureName);
            TrackingDay day = opened.SelectedTrackingDay;
            // The selected date finds the loaded day instead of creating another, so both refer to
            // the same instance.
            Assert.Same(worksheet.TrackingDays.Single(), day);
            Assert.Equal(new[] { "coding", "review" }, day.Tasks.Select(t => t.Description));
            Assert.Equal("Tracker", day.Tasks[1].Project);
            Assert.Equal(new TimeSpan(14, 0, 0), day.Tasks[1].StartTime);
            // 9:00 to 13:00 and 14:00 to 15:30 add up to 4 + 1.5 = 5.5 hours.
            Assert.Equal(5.5, day.Summary.AllTasksTotalTimeDecimal);
            Assert.Equal(12.5m, day.ExpenseReport.TotalExpense);
            Assert.Equal(ExpenseType.Meal, day.ExpenseReport.Expenses[0].ExpenseType);

            // The owners are handed on: changes reach the report's total and the day's summary, and mark the worksheet dirty.
            day.ExpenseReport.Expenses[0].Amount = 20m;
            Assert.Equal(20m, day.ExpenseReport.TotalExpense);
            day.Tasks[1].EndTime = new TimeSpan(16, 0, 0);
            // Ending the second task at 16:00 makes it 2 hours, so 4 + 2 = 6.
            Assert.Equal(6, day.Summary.AllTasksTotalTimeDecimal);
            Assert.True(worksheet.IsDirty);
        }

        [Fact]
        public void Worksheet_SavedWithoutLists_OpensWithListsToCreate()
        {
            var viewModel = new WorksheetViewModel();
            viewModel.Worksheet.Projects = null;
            viewModel.Worksheet.Customers = null;
            string file = Path.GetTempFileName();
            Assert.True(XmlHelper.SaveXmlEntity(viewModel.Worksheet, file));
            var opened = Open(file);
            File.Delete(file);

            // Null lists round-trip as null, so the create commands are available again.
            Assert.Null(opened.Worksheet.Projects);
            Assert.True(opened.ProjectsListViewModel.CreateProjectsListCommand.CanExecute(null));
            Assert.True(opened.CustomersListViewModel.CreateCustomersListCommand.CanExecute(null));
            Assert.False(opened.Worksheet.IsDirty);
            opened.CustomersListViewModel.CreateCustomersListCommand.Execute(null);
            Assert.True(opened.Worksheet.IsDirty);
        }

        [Fact]
        public void DaySummary_FollowsTasksAndDailyWorkingHours()
        {
            var viewModel = new WorksheetViewModel();
            viewModel.SelectedDay = new DateTime(2026, 3, 3);
            TrackingDay day = viewModel.SelectedTrackingDay;
            day.Tasks.Add(Task("coding", 8, 0, 12, 0));
            day.Tasks.Add(Task("coding", 13, 0, 17, 45));
            // This task ends before it starts and counts as zero time, as the meeting's 00:00:00
            // total below shows.
            day.Tasks.Add(Task("meeting", 18, 0, 17, 0));

            // 4:00 + 4:45 + 0 = 8:45; the default working day leaves 0:45 of overtime, which is
            // 0.75 hours.
            Assert.Equal(new TimeSpan(8, 45, 0), day.Summary.AllTasksTotalTime);
            Assert.Equal(new TimeSpan(0, 45, 0), day.Summary.Overtime);
            Assert.Equal(0.75, day.Summary.OvertimeDecimal);
            // Tasks are summed per description, so the two coding tasks merge into one 8:45 line.
            Assert.Equal(new[] { "coding 08:45:00", "meeting 00:00:00" }, day.Summary.TasksSummary.Select(s => s.Task + " " + s.TotalTime));

            viewModel.Worksheet.WorksheetSettings.DailyWorkingHours = 9;
            // With a 9-hour day the 8:45 total falls short, and overtime is zero rather than
            // negative.
            Assert.Equal(TimeSpan.Zero, day.Summary.Overtime);
            day.Tasks.RemoveAt(0);
            // Removing the 4-hour task leaves 4:45.
            Assert.Equal(new TimeSpan(4, 45, 0), day.Summary.AllTasksTotalTime);
        }

        [Fact]
        public void SelectingDays_ReusesTheirTrackingDaysWithoutMarkingDirty()
        {
            var viewModel = new WorksheetViewModel();
            viewModel.SelectedDay = new DateTime(2026, 3, 4, 10, 0, 0);
            TrackingDay first = viewModel.SelectedTrackingDay;
            viewModel.SelectedDay = new DateTime(2026, 3, 5);
            // Same date as the first selection, at another hour.
            viewModel.SelectedDay = new DateTime(2026, 3, 4, 23, 0, 0);

            Assert.Same(first, viewModel.SelectedTrackingDay);
            // Two distinct dates give two days; returning to the first date reuses its day.
            Assert.Equal(2, viewModel.Worksheet.TrackingDays.Count);
            // Days created by selection do not count as a change.
            Assert.False(viewModel.Worksheet.IsDirty);
        }
    }
}
