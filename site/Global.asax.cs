using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.Routing;
using System.Web.Caching;
using System.Net;
using System.Configuration;
using System.Diagnostics;


namespace ASP
{
    public class global_asax : System.Web.HttpApplication
    {
        private const string DummyCacheItemKey = "Key";
        private static CacheItemRemovedReason reason;

        private CacheItemRemovedCallback onRemove = null;

        void Application_Start(object sender, EventArgs e)
        {
            
            // Code that runs on application startup
            processResponseActive = false;
            RegisterRoutes(System.Web.Routing.RouteTable.Routes);

            AddItemToCache(sender, e);

        }

        void RegisterRoutes(RouteCollection routes)
        {

            // Ignore rules come before the page routes so that .axd handler requests, such as
            // ChartImg.axd, are not mapped to a page.
            routes.Ignore("{resource}.axd/{*pathInfo}");
            routes.Ignore("{*pathInfo}", new { resource = @"^.*(ChartImg.axd)$" });

            // Default.aspx
            routes.MapPageRoute("home", "home", "~/Default.aspx");

            // Search.aspx
            routes.MapPageRoute("search", "search", "~/Search.aspx");

            // Error.aspx
            routes.MapPageRoute("error", "error", "~/Error.aspx");

            // Cart.aspx
            routes.MapPageRoute("my cart", "my-cart", "~/Cart.aspx");

            // Reset.aspx
            routes.MapPageRoute("password reset", "reset-me", "~/Reset.aspx");

            // Unsubscribe.aspx
            routes.MapPageRoute("unsubscribe", "unsubscribe-me", "~/Unsubscribe.aspx");

            // Canvas.aspx
            routes.MapPageRoute("Canvas Page", "pages/{canvas-title}", "~/Canvas.aspx");
            // Has one more segment than the canvas route above, so "pages/x/y" matches here and
            // "pages/x" matches above; both serve Canvas.aspx.
            routes.MapPageRoute("Company Setup Page", "pages/{canvas-title}/{setup-view}", "~/Canvas.aspx");

            // Products.aspx
            routes.MapPageRoute("Product Category Page", "products/{product-category}", "~/Products.aspx");
            routes.MapPageRoute("Product Specific Page", "product/{product-name}", "~/Products.aspx");

            // Admin_SignIn.aspx
            routes.MapPageRoute("Administration", "admin", "~/Admin_SignIn.aspx");

        }

        void Application_BeginRequest(object sender, EventArgs e)
        {
            // Re-adds the item once it has been removed (the request RemovedCallback posts, or any other).
            AddItemToCache(sender, e);
        }

        void Application_End(object sender, EventArgs e)
        {
            //  Code that runs on application shutdown
        }

        void Application_Error(object sender, EventArgs e)
        {
            // Code that runs when an unhandled error occurs
        }

        void Session_Start(object sender, EventArgs e)
        {
            // Code that runs when a new session is started

        }

        void Session_End(object sender, EventArgs e)
        {
            // Code that runs when a session ends. 
            // Note: The Session_End event is raised only when the sessionstate mode
            // is set to InProc in the Web.config file. If session mode is set to StateServer 
            // or SQLServer, the event is not raised.

        }

        public void RemovedCallback(string k, Object v, CacheItemRemovedReason r)
        {
            // The reason is kept in a static field shared by all application instances, so it
            // reflects only the most recent removal.
            reason = r;
            // With a debugger attached the callback records the reason and does nothing else, so
            // neither response processing nor the self-request runs.
            if (!Debugger.IsAttached)
            {
                MediSwitch mediSwitch;
                // The static flag keeps a callback that arrives while another is still processing
                // delayed responses from starting a second run; the finally block always clears
                // it.
                if (!processResponseActive)
                {
                    try
                    {
                        // Delayed responses are processed only when the setting exists and is not
                        // "0"; any other value, including an empty string, turns processing on.
                        if (ConfigurationManager.AppSettings["MediSwitchResponses"] != null && ConfigurationManager.AppSettings["MediSwitchResponses"] != "0")
                        {
                            processResponseActive = true;
                            mediSwitch = new MediSwitch();
                            if (mediSwitch.isOnline())
                            {
                                mediSwitch.ProcessDelayed();
                            }
                        }
                    }
                    catch {

                    }
                    finally
                    {
                        processResponseActive = false;
                    }
                }
                WebClient Client = new WebClient();
                try
                {
                    // Posting an empty body to the site's own address makes a request to the
                    // application, which keeps it running between timer firings.
                    Client.UploadString(ConfigurationManager.AppSettings["WebAddy"], string.Empty);
                }
                catch (Exception)
                {
                    // Ignore the Error - this is working as designed
                }
                finally
                {
                    Client.Dispose();
                }
            }
            
        }


        private static bool processResponseActive = false;

        public void AddItemToCache(Object sender, EventArgs e)
        {
            onRemove = new CacheItemRemovedCallback(RemovedCallback);
            // Only adds the item when the key is absent, so a second call while the item is still
            // cached registers no second callback.
            if (HttpContext.Current.Cache[DummyCacheItemKey] == null)
            {
                // Absolute expiration 60 minutes out with no sliding window, so the item is
                // evicted about an hour after it is added and RemovedCallback runs.
                // Application_BeginRequest adds it again on the request that follows.
                HttpContext.Current.Cache.Add(DummyCacheItemKey, "Value", null, DateTime.Now.AddMinutes(60), Cache.NoSlidingExpiration, CacheItemPriority.AboveNormal, onRemove);
            }
        }

    }
}
