using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Routing;

namespace framework_business
{
    /// <summary>
    /// What the pages ask of the site as a whole: its setup row, the values of the current route,
    /// whether a canvas may be shown and whether the signed-in user may open an administration page.
    /// </summary>
    public static class handler
    {
        /// <summary>The site's active setup row (the first one by recId); an empty setup when there is none.</summary>
        /// <param name="isCoreDatabase">Read the setup from the core database instead of the site's own.</param>
        public static oSetup ReturnSetup(bool isCoreDatabase = false)
        {
            foreach (oSetup setup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSetup), "isActive", "1", "recId", xConstants.palDatabase, isCoreDatabase))
                return setup;
            return new oSetup();
        }

        /// <summary>The value of the route parameter (such as "canvas-title") of the current request; empty when the route has none.</summary>
        public static string GetRoutedData(string key)
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return string.Empty;

            RequestContext requestContext = context.Request.RequestContext;
            if (requestContext == null || requestContext.RouteData == null)
                return string.Empty;

            object value;
            if (!requestContext.RouteData.Values.TryGetValue(key, out value) || value == null)
                return string.Empty;
            return value.ToString();
        }

        /// <summary>
        /// Whether the canvas may be shown to the current visitor: it is active, a secure landing
        /// page needs a signed-in user, and every module placed on it is switched on.
        /// </summary>
        public static bool validateCanvas(oCanvas canvas)
        {
            if (canvas == null || !canvas.isActive)
                return false;

            if (canvas.isSecureLandingPage && CurrentUser() == null)
                return false;

            foreach (oCanvasMetaData metaData in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvasMetaData), "canvasId,isActive", canvas.recId + ",1", "", xConstants.palDatabase))
                foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", metaData.moduleId.ToString(), "", xConstants.palDatabase))
                    if (!module.isActive)
                        return false;

            return true;
        }

        /// <summary>
        /// Whether the signed-in user may open the administration page at pagePath (the page's
        /// AppRelativeVirtualPath): an active administrator or set-up account of this site's
        /// customer, or of the vendor's account that the sign-in page also admits.
        /// </summary>
        public static bool ValidatePermission(string pagePath)
        {
            oUser user = CurrentUser();
            if (user == null || !user.isActive || string.IsNullOrEmpty(pagePath))
                return false;

            oSetup setup = ReturnSetup(false);
            if (user.customerCode != setup.code && user.customerCode != "FENLENIA-1")
                return false;

            return user.isSetup || user.userType >= (int)pNums.UserType.Administrator;
        }

        private static oUser CurrentUser()
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null)
                return null;
            return context.Session["user"] as oUser;
        }
    }

    /// <summary>
    /// Asks the licence server (the appSetting "LicenceServer", a URL) whose customer the licence
    /// key belongs to.
    /// </summary>
    public static class licenceHandler
    {
        public const string serverSetting = "LicenceServer";

        /// <summary>
        /// Sends the key to the licence server (GET LicenceServer?key=...). A successful answer's
        /// body is the customer code of the licence; when the server refuses, cannot be reached or
        /// is not configured, the licence has no customer code.
        /// </summary>
        public static oLicence GetLicence(string licenceKey)
        {
            oLicence licence = new oLicence();
            string server = ConfigurationManager.AppSettings[serverSetting];
            if (string.IsNullOrEmpty(server))
                return licence;

            string address = server + (server.Contains("?") ? "&" : "?") + "key=" + HttpUtility.UrlEncode(licenceKey ?? string.Empty);
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "GET";
                request.Timeout = 10000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                        licence.customerCode = reader.ReadToEnd().Trim();
                }
            }
            catch (WebException)
            {
                // refused (an error status) or not reachable: no licence
                licence.customerCode = string.Empty;
            }
            return licence;
        }
    }
}
