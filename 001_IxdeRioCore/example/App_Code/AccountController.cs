/*
 * Runs the example site's session login against two users held in memory. Each user's password is
 * kept only as a random 16-byte salt and a 32-byte PBKDF2-SHA256 hash, both made when the type is
 * initialized, so they differ on each start. The static constructor sets ValidateSiteUser as
 * AuthenticationHelper.ValidateUserMethod. LogIn then asks the helper to validate the user and log
 * them in. LogIn and LogOut both end with the same plain-text Status report, and Status can also
 * be called on its own.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web.Mvc;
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
        // The site's own users: user name, id and a random salt with the PBKDF2 hash of the password.
        static readonly Dictionary<string, SiteUser> users = new Dictionary<string, SiteUser>
        {
            { "demo", new SiteUser { UserId = "1", UserName = "demo" } },
            { "ann", new SiteUser { UserId = "2", UserName = "ann" } }
        };
        /// <summary>
        /// Must stay above passwordHashes. Static field initializers run in textual order, and the
        /// hash initializer reads these salts, so swapping the two would read a dictionary that is
        /// still null.
        /// </summary>
        static readonly Dictionary<string, byte[]> passwordSalts = new Dictionary<string, byte[]>
        {
            { "demo", NewSalt() },
            { "ann", NewSalt() }
        };
        static readonly Dictionary<string, byte[]> passwordHashes = new Dictionary<string, byte[]>
        {
            { "demo", HashPassword("demo-password", passwordSalts["demo"]) },
            { "ann", HashPassword("ann-password", passwordSalts["ann"]) }
        };

        static byte[] NewSalt()
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create()) random.GetBytes(salt);
            return salt;
        }

        static byte[] HashPassword(string password, byte[] salt)
        {
            // Runs 10,000 iterations of SHA-256 to give the 32 bytes that HashesEqual compares.
            // The same password and salt always give the same bytes.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000, HashAlgorithmName.SHA256)) return pbkdf2.GetBytes(32);
        }

        // Compares every byte, so that the time taken does not tell how much of a hash matched.
        static bool HashesEqual(byte[] a, byte[] b)
        {
            // Starting from the XOR of the lengths makes arrays of different lengths unequal, even
            // when the shorter one is a prefix of the longer. For example, lengths 32 and 16 give
            // 48, and the OR below never clears it.
            int difference = a.Length ^ b.Length;
            for (int i = 0; i < Math.Min(a.Length, b.Length); i++) difference |= a[i] ^ b[i];
            return difference == 0;
        }

        static AccountController()
        {
            AuthenticationHelper.ValidateUserMethod = ValidateSiteUser;
        }

        static bool ValidateSiteUser(string userName, string password, out IUser user)
        {
            user = null;
            // Null input or an unknown name returns false, with user left null, before any hashing
            // is done.
            if (userName == null || password == null || !users.ContainsKey(userName)) return false;
            if (!HashesEqual(passwordHashes[userName], HashPassword(password, passwordSalts[userName]))) return false;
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

            // Parses UserId to a long. The site's ids "1" and "2" parse, but an id that is not
            // numeric would throw here.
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
