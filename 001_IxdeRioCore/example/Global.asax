<%@ Application Language="C#" %>
<%@ Import Namespace="System.Security.Principal" %>
<%@ Import Namespace="System.Web.Mvc" %>
<%@ Import Namespace="System.Web.Routing" %>
<%@ Import Namespace="IxdeRio.Core.Mvc3.Entities" %>
<%@ Import Namespace="IxdeRio.Core.Mvc3.Helpers" %>
<script runat="server">
    void Application_Start()
    {
        // CommonActionsController (IxdeRio.Core.dll in bin/) and AccountController (App_Code) answer on the default route.
        RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
            new { controller = "Account", action = "Status", id = UrlParameter.Optional });
    }

    void Application_PostAcquireRequestState(object sender, EventArgs e)
    {
        // A logged-in user becomes the request's principal.
        if (Context.Session != null && !AuthenticationHelper.IsAuthenticationNeeded)
        {
            Context.User = new SitePrincipal(new GenericIdentity(AuthenticationHelper.UserName));
        }
    }
</script>
