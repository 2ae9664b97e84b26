/*
 * Downloads a user's timeline as XML over HTTP and maps each status element to a UserStatus that
 * carries its author as a nested User. The request address comes from the application setting
 * named by UserTimelineUrlSettingKey when present, and otherwise from UserTimelineUrlToFormat.
 * Either one needs placeholders 0 for the screen name, 1 for the page and 2 for the count. All
 * parsing happens in one LINQ to XML query, so a single malformed status aborts the whole call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IxdeRio.Core.Extensions;
using IxdeRio.Core.SocialNetworking.Twitter.Entities;
using IxdeRio.Core.Web;

namespace IxdeRio.Core.SocialNetworking.Twitter
{
    public class TimelineHelper
    {
        /// <summary>
        /// Default template, used only when the configuration setting is absent.
        /// </summary>
        public const string UserTimelineUrlToFormat = "https://api.twitter.com/1/statuses/user_timeline.xml?screen_name={0}&include_rts=true&page={1}&count={2}";
        public const string UserTimelineUrlSettingKey = "TwitterUserTimelineUrlToFormat";

        /// <summary>
        /// Gets the user timeline.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="page">The page.</param>
        /// <param name="count">The count.</param>
        public static List<UserStatus> GetUserTimeline(string userName, int page = 1, int count = 10)
        {
            var result = new List<UserStatus>();

            var response = HttpHelper.Get(String.Format(System.Configuration.ConfigurationManager.AppSettings[UserTimelineUrlSettingKey] ?? UserTimelineUrlToFormat, userName, page, count));

            // The response text is parsed as XML; a body that is not XML makes XDocument.Parse
            // throw.
            XDocument document = XDocument.Parse(response);

            // Descendants matches status elements at any depth under the root. Element returns
            // null for an absent child, so a missing element such as id or user throws
            // NullReferenceException. An empty element is handled per field: flags become false,
            // counts 0 and description an empty string, but an empty id still fails
            // Convert.ToInt64. Flag text goes through Convert.ToBoolean, so "true" gives true.
            // Text and description are HTML-decoded, so "&amp;" becomes "&".
            result = document.Root.Descendants("status").Select(status => new UserStatus
                {
                    Id = Convert.ToInt64(status.Element("id").Value),
                    CreatedAt = status.Element("created_at").Value.ParseTwitterDateTime(),
                    Text = System.Web.HttpUtility.HtmlDecode(status.Element("text").Value),
                    Source = status.Element("source").Value,
                    Truncated = !String.IsNullOrEmpty(status.Element("truncated").Value) && Convert.ToBoolean(status.Element("truncated").Value),
                    Favorited = !String.IsNullOrEmpty(status.Element("favorited").Value) && Convert.ToBoolean(status.Element("favorited").Value),
                    Retweeted = !String.IsNullOrEmpty(status.Element("retweeted").Value) && Convert.ToBoolean(status.Element("retweeted").Value),


                    User = new User
                    {
                        Id = Convert.ToInt64(status.Element("user").Element("id").Value),
                        Name = status.Element("user").Element("name").Value,
                        ScreenName = status.Element("user").Element("screen_name").Value,
                        Location = status.Element("user").Element("location").Value,
                        Description = String.IsNullOrEmpty(status.Element("user").Element("description").Value) ? String.Empty : System.Web.HttpUtility.HtmlDecode(status.Element("user").Element("description").Value),
                        ProfileImageUrl = status.Element("user").Element("profile_image_url").Value,
                        ProfileImageUrlHttps = status.Element("user").Element("profile_image_url_https").Value,
                        Url = status.Element("user").Element("url").Value,
                        Protected = !String.IsNullOrEmpty(status.Element("user").Element("protected").Value) && Convert.ToBoolean(status.Element("user").Element("protected").Value),
                        FollowersCount = String.IsNullOrEmpty(status.Element("user").Element("followers_count").Value) ? 0 : Convert.ToInt64(status.Element("user").Element("followers_count").Value),
                        FriendsCount = String.IsNullOrEmpty(status.Element("user").Element("friends_count").Value) ? 0 : Convert.ToInt64(status.Element("user").Element("friends_count").Value),
                        CreatedAt = status.Element("user").Element("created_at").Value.ParseTwitterDateTime(),
                        FavouritesCount = String.IsNullOrEmpty(status.Element("user").Element("favourites_count").Value) ? 0 : Convert.ToInt64(status.Element("user").Element("favourites_count").Value),
                        StatusesCount = String.IsNullOrEmpty(status.Element("user").Element("statuses_count").Value) ? 0 : Convert.ToInt64(status.Element("user").Element("statuses_count").Value)
                    }
                }).ToList();

            // Empty, not null, when the response holds no status elements.
            return result;
        }
    }
}
