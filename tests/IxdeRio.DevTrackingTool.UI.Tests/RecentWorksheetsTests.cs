/*
 * Checks the recent-worksheets list that BackstageRecentTabViewModel builds from the application
 * cache. AppCacheHelper writes and deletes entries under the "RecentWorksheets" key, and the view
 * model reads them when it is built or on RefreshData. The per-user configuration folder is
 * pointed at a fresh temp directory, which finally removes, so the cache starts empty.
 */
using System;
using System.IO;
using System.Linq;
using IxdeRio.Core.Caching;
using IxdeRio.DevTrackingTool.UI.Models.Cache;
using IxdeRio.DevTrackingTool.UI.ViewModels;
using Xunit;

namespace IxdeRio.DevTrackingTool.UI.Tests
{
    public class RecentWorksheetsTests
    {
        [Fact]
        public void RecentWorksheets_AreAddedPinnedAndDeletedInTheCache()
        {
            string appData = Path.Combine(Path.GetTempPath(), "ixderio-recent-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            try
            {
                string a = Path.Combine("/work", "a", "one.dws"), b = Path.Combine("/work", "b", "two.dws"), c = Path.Combine("/work", "a", "three.dws");
                // a is added twice, yet the list holds three entries.
                foreach (string path in new[] { a, b, c, a })
                    AppCacheHelper.AddEntry<RecentWorksheet, DevTrackingToolCache>("RecentWorksheets", new RecentWorksheet(path));

                var recent = new BackstageRecentTabViewModel();
                Assert.Equal(new[] { a, b, c }, recent.RecentWorksheets.Select(w => w.FullPath));
                // c shares a's folder, so only two distinct locations appear.
                Assert.Equal(new[] { Path.GetDirectoryName(a), Path.GetDirectoryName(b) }, recent.RecentLocations.Select(l => l.Location));

                // Pinning the third entry moves it to the front.
                recent.QueryPinRecentCommand.Execute(recent.RecentWorksheets[2]);
                Assert.Equal(new[] { c, a, b }, recent.RecentWorksheets.Select(w => w.FullPath));
                Assert.True(recent.RecentWorksheets[0].IsPinned);

                // Saving a pinned worksheet again neither duplicates nor unpins it.
                AppCacheHelper.AddEntry<RecentWorksheet, DevTrackingToolCache>("RecentWorksheets", new RecentWorksheet(c));
                recent.RefreshData();
                Assert.Equal(new[] { c, a, b }, recent.RecentWorksheets.Select(w => w.FullPath));
                Assert.True(recent.RecentWorksheets[0].IsPinned);

                // Running the pin command on a pinned entry unpins it.
                recent.QueryPinRecentCommand.Execute(recent.RecentWorksheets[0]);
                Assert.DoesNotContain(recent.RecentWorksheets, w => w.IsPinned);

                AppCacheHelper.DeleteEntry<RecentWorksheet, DevTrackingToolCache>("RecentWorksheets", new RecentWorksheet(a));
                recent.RefreshData();
                // With a deleted and c no longer pinned, the list reads b then c.
                Assert.Equal(new[] { b, c }, recent.RecentWorksheets.Select(w => w.FullPath));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                if (Directory.Exists(appData)) Directory.Delete(appData, true);
            }
        }
    }
}
