using System.Text.RegularExpressions;
using framework_business;
using Xunit;

namespace tests
{
    /// <summary>The public pages of the running site, built from the seeded canvases (db/seed.sql).</summary>
    public class SiteTests
    {
        private static string TopNavigation(string html)
        {
            return Regex.Match(html, "<nav class=\"navbar\">(.*?)</nav>", RegexOptions.Singleline).Groups[1].Value;
        }

        [Fact]
        public void HomeShowsTheNavigationOfTheSeededCanvases()
        {
            SiteClient site = new SiteClient();
            string html = site.Get("/home");

            Assert.EndsWith("/home", site.Url);
            string nav = TopNavigation(html);
            // Home is linked by the menu itself (active here), then the visible "sign-in" canvas;
            // the hidden "home" and secure landing canvases are not listed.
            Assert.StartsWith("<ul class=\"nav navbar-nav\"><li class=\"active\"><a href=\"/home\">Home</a></li>", nav.Trim());
            Assert.Contains("<li><a href=\"/pages/sign-in\">Sign In</a></li>", nav);
            Assert.DoesNotContain("/pages/home", nav);
            Assert.DoesNotContain("/pages/sales", nav);
            Assert.Contains("<a href=\"#modLogin\">Login</a>", nav);
            // the footer menu shows the canvases marked for the footer
            Assert.Matches("nav-pills\">.*<a href=\"/pages/sign-in\">Sign In</a>", html);
        }

        [Fact]
        public void CanvasPageShowsTheCanvasWithItsModule()
        {
            SiteClient site = new SiteClient();
            string html = site.Get("/pages/sign-in");

            Assert.EndsWith("/pages/sign-in", site.Url);
            Assert.Contains("<span id=\"ctl00_Content_lblCanvasHeading\">Sign In</span>", html);
            // the sign-in module (module/signin.ascx) is loaded into the canvas placeholder
            Assert.Contains("name=\"ctl00$Content$ctl00$btnLogin\"", html);
            // the page takes the canvas's SEO title
            Assert.Matches("<title>\\s*Sign In\\s*</title>", html);
        }

        [Fact]
        public void UnknownCanvasShowsNoCanvasAndNoErrorPage()
        {
            SiteClient site = new SiteClient();
            string html = site.Get("/pages/no-such-canvas-" + SiteClient.Unique());

            Assert.Equal(System.Net.HttpStatusCode.OK, site.Status);
            Assert.EndsWith("/home", site.Url);
            Assert.DoesNotContain("lblCanvasHeading", html);
            Assert.DoesNotContain("Sorry, something went wrong.", html);
        }

        [Fact]
        public void ErrorShowsTheErrorPage()
        {
            SiteClient site = new SiteClient();
            string html = site.Get("/error");

            Assert.EndsWith("/error", site.Url);
            Assert.Contains("<h2>Error</h2>", html);
            Assert.Contains("Sorry, something went wrong.", html);
            // the error page builds no menu
            Assert.DoesNotContain("/pages/sign-in", TopNavigation(html));
        }

        [Fact]
        public void SearchFromTheNavigationFindsACanvasByAWordOfItsKeywords()
        {
            string word = SiteClient.Unique("kw"), name = SiteClient.Unique("c");
            SiteClient.Scalar("insert into pal_Canvas (name, display, externalPath, seoTitle, seoKeywords, seoDescription, isActive, isVisible, isVisibleFooter, " +
                "isRightAligned, isPanelShown, isAccessible, isComposite, isDefaultToForm, isExternal, hideNavigation, isSecureLandingPage, parentId, sequence) " +
                "values (@p0, 'Found page', '', 'Found', @p1, '', 1, 0, 0, 0, 1, 1, 0, 0, 0, 0, 0, 0, 60)", name, "one, " + word + ", two");
            SiteClient site = new SiteClient();
            site.Get("/home");
            site.Post(SiteClient.Fields("txtSearch", word.ToUpper()), "btnSearch");
            Assert.EndsWith("/search", site.Url);
            Assert.Contains("<a href=\"/pages/" + name + "\">Found page</a>", site.Html);

            site.Post(SiteClient.Fields("txtSearch", SiteClient.Unique("none")), "btnSearch");
            Assert.Contains("Nothing matches", site.Html);
            Assert.DoesNotContain("/pages/" + name, site.Html);
        }

        // Rules the jobs rest on

        [Fact]
        public void CanvasIsShownOnlyWhenActiveAndSecureLandingOnlySignedIn()
        {
            Assert.False(handler.validateCanvas(null));
            Assert.False(handler.validateCanvas(new oCanvas { name = "off", isActive = false }));
            // outside a request there is no signed-in user
            Assert.False(handler.validateCanvas(new oCanvas { name = "secure", isActive = true, isSecureLandingPage = true }));

            // the seeded secure landing canvas "sales" sends a visitor without a session home
            SiteClient site = new SiteClient();
            string html = site.Get("/pages/sales");
            Assert.EndsWith("/home", site.Url);
            Assert.DoesNotContain("lblCanvasHeading", html);
        }
    }
}
