/*
 * Keeps the logged-in user's id and name in the ASP.NET session under fixed keys, and passes
 * credential checks to a delegate the host application sets. Login writes both values and LogOut
 * nulls them. IsAuthenticationNeeded only looks at the name. The setters need a current HTTP
 * context with a session.
 */
using System;
using System.Web;
using IxdeRio.Core.Mvc3.Interfaces;

namespace IxdeRio.Core.Mvc3.Helpers
{
    public class AuthenticationHelper
    {
        public delegate bool ValidateUserDelegate(string userName, string password, out IUser user);

        public const string UserIdSessionKey   = "SiteLoggedInUserId";
        public const string UserNameSessionKey = "SiteLoggedInUserName";

        public static long? UserId
        {
            get
            {
                if (HttpContext.Current == null) return null;

                object value = HttpContext.Current.Session[UserIdSessionKey];

                if (value != null)
                {
                    // The unbox needs a long in the session; the setter stores a boxed long, or
                    // null when the value is null.
                    return (long)value;
                }

                return null;
            }
            set { HttpContext.Current.Session[UserIdSessionKey] = value; }
        }

        public static string UserName
        {
            get
            {
                // Without an HTTP context this returns empty rather than null; both make
                // IsAuthenticationNeeded true.
                if (HttpContext.Current == null)
                {
                    return String.Empty;
                }

                object value = HttpContext.Current.Session[UserNameSessionKey];

                if (value != null)
                {
                    return Convert.ToString(value);
                }

                return null;
            }
            set { HttpContext.Current.Session[UserNameSessionKey] = value; }
        }

        public static bool IsAuthenticationNeeded
        {
            // Only the name is checked: a session with an id but an empty name still needs
            // authentication.
            get { return String.IsNullOrEmpty(UserName); }
        }

        public static ValidateUserDelegate ValidateUserMethod { get; set; }

        /// <summary>
        /// With no ValidateUserMethod set, every user fails and user is null.
        /// </summary>
        public static bool ValidateUser(string userName, string password, out IUser user)
        {
            if (ValidateUserMethod == null)
            {
                user = null;
                return false;
            }

            return ValidateUserMethod(userName, password, out user);
        }

        public static void Login(long userId, string userName)
        {
            UserId = userId;
            UserName = userName;
        }

        public static void LogOut()
        {
            UserId = null;
            UserName = null;
        }
    }
}
