/*
 * Reads a user's timeline through TimelineHelper and compares it field by field. TimelineHelper
 * takes its URL from application configuration, so each read runs in a fresh AppDomain whose
 * configuration file is this assembly's .config. The query goes in, and the results come out,
 * through the domain's named data slots. The domain is unloaded afterwards, even when the read
 * throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using IxdeRio.Core.SocialNetworking.Twitter;
using Xunit;

namespace IxdeRio.Core.Tests
{
    public class TimelineTests
    {
        // The timeline's URL is a setting of this assembly's App.config, so the helper runs in an AppDomain that reads it.
        static string[] ReadTimeline(string userName, int page, int count)
        {
            // ApplicationBase points at the test output folder, so the new domain can load this
            // assembly and its dependencies.
            var setup = new AppDomainSetup
            {
                ApplicationBase = Path.GetDirectoryName(typeof(TimelineTests).Assembly.Location),
                ConfigurationFile = typeof(TimelineTests).Assembly.Location + ".config"
            };
            AppDomain domain = AppDomain.CreateDomain("timeline", null, setup);
            try
            {
                domain.SetData("query", new object[] { userName, page, count });
                // DoCallBack runs the static method inside the new domain; a WebException thrown
                // there surfaces here, which the last assertion relies on.
                domain.DoCallBack(ReadTimelineInDomain);
                // The results come back as a plain string array, which crosses the domain boundary
                // by value.
                return (string[])domain.GetData("statuses");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void ReadTimelineInDomain()
        {
            object[] query = (object[])AppDomain.CurrentDomain.GetData("query");
            var statuses = TimelineHelper.GetUserTimeline((string)query[0], (int)query[1], (int)query[2]);
            // Each status becomes one line of eleven pipe-separated fields; dates are converted to
            // UTC first, so the expected text does not depend on the machine's time zone.
            AppDomain.CurrentDomain.SetData("statuses", statuses.Select(s => string.Join("|",
                s.Id, s.CreatedAt.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"), s.Text, s.Source, s.Favorited,
                s.User.Id, s.User.ScreenName, s.User.Description, s.User.FollowersCount, s.User.StatusesCount,
                s.User.CreatedAt.ToUniversalTime().ToString("yyyy-MM-dd"))).ToArray());
        }

        [Fact]
        public void GetUserTimeline_ReadsPagesOfOneUserFromTheTwitterStandIn()
        {
            string[] first = ReadTimeline("ixderio", 1, 2);
            Assert.Equal(new[]
            {
                "15|2011-03-08 11:11:11|Twitter timeline helper ready|web|False|1001|ixderio|Tools & libraries|120|5|2011-01-03",
                "14|2011-03-07 22:10:00|Gradient lines for MVC 3 sites|web|False|1001|ixderio|Tools & libraries|120|5|2011-01-03"
            }, first);

            string[] second = ReadTimeline("ixderio", 2, 2);
            // Page 2 at two per page holds the next two ids after page 1: 13 and 12.
            Assert.Equal(new[] { "13", "12" }, second.Select(s => s.Split('|')[0]));
            Assert.Equal("12|2011-03-05 18:40:00|RTF to plain text & back|<a href=\"http://example.org\">client</a>|True", string.Join("|", second[1].Split('|').Take(5)));
            // Page 3 holds only id 11, one status short of a full page.
            Assert.Equal("11|2011-03-04 09:15:00|Released IxdeRio.Core 1.0 <3", string.Join("|", ReadTimeline("ixderio", 3, 2).Single().Split('|').Take(3)));

            Assert.Throws<WebException>(() => ReadTimeline("nobody", 1, 2));
        }
    }
}
