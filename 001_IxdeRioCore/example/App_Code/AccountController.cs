using System;
using System.Collections.Generic;
using System.Web.Mvc;
using IxdeRio.Core.Cryptography;
using IxdeRio.Core.Mvc3.Helpers;
using IxdeRio.Core.Mvc3.Interfaces;

namespace IxdeRio.Example.Controllers
{
    public class SiteUser : IUser
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// The example site's session login: log in with one of the site's users, show who is logged in, log out.
    /// </summary>
    public class AccountController : Controller
    {
        // The site's own users: user name, id and the MD5 of the password.
        static readonly Dictionary<string, SiteUser> users = new Dictionary<string, SiteUser>
        {
            { "demo", new SiteUser { UserId = "1", UserName = "demo" } },
            { "ann", new SiteUser { UserId = "2", UserName = "ann" } }
        };
        static readonly Dictionary<string, string> passwordHashes = new Dictionary<string, string>
        {
            { "demo", Md5.EncryptMd5("demo-password") },
            { "ann", Md5.EncryptMd5("ann-password") }
        };

        static AccountController()
        {
            AuthenticationHelper.ValidateUserMethod = ValidateSiteUser;
        }

        static bool ValidateSiteUser(string userName, string password, out IUser user)
        {
            user = null;
            if (userName == null || password == null || !users.ContainsKey(userName)) return false;
            if (passwordHashes[userName] != Md5.EncryptMd5(password)) return false;
            user = users[userName];
            return true;
        }

        public ActionResult LogIn(string userName, string password)
        {
            IUser user;
            if (!AuthenticationHelper.ValidateUser(userName, password, out user))
            {
                Response.StatusCode = 401;
                return Content("Invalid user name or password", "text/plain");
            }

            AuthenticationHelper.Login(Convert.ToInt64(user.UserId), user.UserName);
            return Status();
        }

        public ActionResult Status()
        {
            return Content(string.Format("UserId={0}; UserName={1}; IsAuthenticationNeeded={2}; Principal={3}",
                AuthenticationHelper.UserId, AuthenticationHelper.UserName, AuthenticationHelper.IsAuthenticationNeeded,
                User == null ? "" : User.Identity.Name), "text/plain");
        }

        public ActionResult LogOut()
        {
            AuthenticationHelper.LogOut();
            return Status();
        }
    }
}
