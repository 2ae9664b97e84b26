/*
 * Data holder for a Twitter user. Each *PropertyName constant holds the field name of the matching
 * property in Twitter's user data, so Name pairs with "name" and ScreenName with "screen_name".
 * All properties are settable and have no checks.
 */
using System;

namespace IxdeRio.Core.SocialNetworking.Twitter.Entities
{
    public class User
    {
        /// <summary>
        /// The key is "id", and it pairs with the long Id property below.
        /// </summary>
        public const string IdPropertyName = "id";
        public const string NamePropertyName = "name";
        public const string ScreenNamePropertyName = "screen_name";
        public const string LocationPropertyName = "location";
        public const string DescriptionPropertyName = "description";
        public const string ProfileImageUrlPropertyName = "profile_image_url";
        public const string ProfileImageUrlHttpsPropertyName = "profile_image_url_https";
        public const string UrlPropertyName = "url";
        public const string ProtectedPropertyName = "protected";
        public const string FollowersCountPropertyName = "followers_count";
        public const string FriendsCountPropertyName = "friends_count";
        public const string CreatedAtPropertyName = "created_at";
        public const string FavouritesCountPropertyName = "favourites_count";
        public const string StatusesCountPropertyName = "statuses_count";

        #region Public properties

        public long Id { get; set; }
        public string Name { get; set; }
        public string ScreenName { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Twitter sends both HTTP and HTTPS forms of the profile image address; they are kept in
        /// separate properties.
        /// </summary>
        public string ProfileImageUrl { get; set; }
        public string ProfileImageUrlHttps { get; set; }
        public string Url { get; set; }
        public bool Protected { get; set; }
        public long FollowersCount { get; set; }
        public long FriendsCount { get; set; }
        /// <summary>
        /// A created_at string in Twitter's layout can be turned into this value with
        /// ParseTwitterDateTime.
        /// </summary>
        public DateTime CreatedAt { get; set; }
        public long FavouritesCount { get; set; }
        public long StatusesCount { get; set; }

        #endregion
    }
}
