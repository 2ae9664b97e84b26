/*
 * Data holder for one Twitter status. The *PropertyName constants give the data field name of each
 * property, and User holds the author, nested as a User object.
 */
using System;

namespace IxdeRio.Core.SocialNetworking.Twitter.Entities
{
    public class UserStatus
    {
        public const string IdPropertyName = "id";
        public const string CreatedAtPropertyName = "created_at";
        public const string TextPropertyName = "text";
        public const string SourcePropertyName = "source";
        public const string TruncatedPropertyName = "truncated";
        public const string FavoritedPropertyName = "favorited";
        public const string RetweetedPropertyName = "retweeted";
        public const string UserPropertyName = "user";

        #region Public properties

        public long Id { get; set; }
        /// <summary>
        /// Filled from created_at, which is in the layout ParseTwitterDateTime reads.
        /// </summary>
        public DateTime CreatedAt { get; set; }
        public string Text { get; set; }
        public string Source { get; set; }
        public bool Truncated { get; set; }
        public bool Favorited { get; set; }
        public bool Retweeted { get; set; }
        /// <summary>
        /// Nested author object, keyed by "user" in the status data.
        /// </summary>
        public User User { get; set; }

        #endregion
    }
}
