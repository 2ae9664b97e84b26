/*
 * Wraps an identity as a principal with no roles: IsInRole returns false for every role, so role
 * checks always fail.
 */
using System.Security.Principal;

namespace IxdeRio.Core.Mvc3.Entities
{
    public class SitePrincipal : IPrincipal
    {
        public IIdentity Identity { get; private set; }

        public SitePrincipal(IIdentity siteIdentity)
        {
            Identity = siteIdentity;
        }

        public bool IsInRole(string role)
        {
            return false;
        }
    }
}
