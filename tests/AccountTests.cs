/*
 * Drives the site's account pages through SiteClient as a browser would: it loads a page, posts
 * form fields back under a button or event target, then checks the returned HTML, the final URL,
 * captured mails or database values. Register and SignIn are internal static so other test classes
 * can reuse them, and SignedInName reads the navigation label to tell whether a response belongs
 * to a signed-in session. Values carry a Unique() tag so repeated runs don't collide on emails,
 * names or mail bodies.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;
using static tests.SiteClient;

namespace tests
{
    /// <summary>The account jobs of Core.master, the unsubscribe page and the administration sign-in.</summary>
    /// <remarks>In SalesTests' collection: a saved sales document writes the whole setup row back (its next numbers),
    /// which would undo a setup change saved at the same time.</remarks>
    [Collection("setup row")]
    public class AccountTests
    {
        /// <summary>Registers a new user in the register box of /home (terms accepted first, as the button needs).</summary>
        internal static string Register(SiteClient site, string password, string email = null)
        {
            email = email ?? "u" + Unique() + "@example.com";
            site.Get("/home");
            // The Register button starts out disabled, so the terms box is posted back on its own
            // first; the second post repeats chkRegTerms so the box stays checked.
            site.Post(Fields("chkRegTerms", "on"), eventTarget: "chkRegTerms");
            site.Post(Fields("txbRegName", "Reg" + email.Substring(1, 6), "txbRegLastName", "Tester", "txbRegEmail", email, "txbRegPassword", password,
                "chkRegTerms", "on"), "btnRegister");
            return email;
        }

        internal static string SignIn(SiteClient site, string email, string password)
        {
            site.Get("/home");
            // Returns the HTML that answers the login post, whether that post succeeded or not.
            return site.Post(Fields("txbLoginEmail", email, "txbLoginPassword", password), "btnLogin");
        }

        private static string SignedInName(string html)
        {
            // Null means the navigation shows no username label, which is how refused sign-ins and
            // log-outs are recognised.
            Match m = Regex.Match(html, "<a href=\"#modRegister\"><span id=\"ctl00_navigation1_lblUsername\">([^<]*)</span></a>");
            return m.Success ? m.Groups[1].Value : null;
        }

        [Fact]
        public void RegisterThenSignInWithIt()
        {
            SiteClient site = new SiteClient();
            string password = "Pw#" + Unique();
            string email = Register(site, password);
            // Registering leaves the registering session signed in under the derived name.
            Assert.Equal("Reg" + email.Substring(1, 6), SignedInName(site.Html));

            // A fresh client has no cookies, so this proves the stored password works, not the
            // registration's session.
            SiteClient again = new SiteClient();
            string html = SignIn(again, email, password);
            Assert.Equal("Reg" + email.Substring(1, 6), SignedInName(html));
            Assert.Contains("lnkLogOut", html);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithThePageMessage()
        {
            SiteClient site = new SiteClient();
            string html = SignIn(site, AdminEmail, "wrong-" + Unique());
            Assert.Contains("Email or password is incorrect...", html);
            Assert.Null(SignedInName(html));
        }

        [Fact]
        public void ForgotPasswordMailResetsThePassword()
        {
            SiteClient site = new SiteClient();
            string email = Register(site, "Old#" + Unique());
            SiteClient visitor = new SiteClient();
            visitor.Get("/home");
            visitor.Click("lnkForgot");
            // The time is taken before the reset is requested so that MailsSince sees the mail
            // this post sends.
            DateTime sent = DateTime.UtcNow;
            Assert.Contains("Success, we have sent you further instructions.", visitor.Post(Fields("txbResetEmail", email), "btnReset"));

            // Single fails if the address got no reset mail or more than one.
            string mail = SiteClient.MailsSince(sent).Where(m => m.Contains("To: " + email)).Select(MailBody).Single(m => m.Contains("/reset-me?q="));
            // The host prefix is stripped so the client can Get the path, and the href is
            // HTML-decoded because ampersands in the query come encoded.
            string link = WebUtility.HtmlDecode(Regex.Match(mail, "href=\"http://127.0.0.1:8080(/reset-me\\?q=[^\"]+)\"").Groups[1].Value);
            Assert.Contains("name=\"ctl00$Content$txbResetPassword\"", visitor.Get(link));
            string password = "New#" + Unique();
            visitor.Post(Fields("txbResetPassword", password, "txbResetPasswordConfirm", password), "btnReset");
            Assert.EndsWith("/home", visitor.Url);
            // Opening the same link again after the reset, from another client, is refused, so a
            // link works once.
            Assert.Contains("This reset link is not valid or has expired.", new SiteClient().Get(link));

            string html = SignIn(new SiteClient(), email, password);
            Assert.Equal("Reg" + email.Substring(1, 6), SignedInName(html));
        }

        [Fact]
        public void ContactFormSendsItsMail()
        {
            SiteClient site = new SiteClient();
            string tag = Unique();
            site.Get("/home");
            DateTime sent = DateTime.UtcNow;
            string html = site.Post(Fields("txtContactName", "Contact " + tag, "txtContactFromEmail", "c" + tag + "@example.com", "txtContactMessage", "Hello " + tag), "btnSendContact");
            Assert.Contains("alert('Your message has been sent.');", html);

            // The tag in the message picks out this test's mail among others sent in the same
            // window.
            string mail = SiteClient.MailsSince(sent).Single(m => MailBody(m).Contains("Hello " + tag));
            Assert.Contains("To: support@example.com", mail);
            Assert.Contains("Enquiry from Contact " + tag + " (c" + tag + "@example.com):", MailBody(mail));
        }

        [Fact]
        public void SubscribeThenUnsubscribe()
        {
            SiteClient site = new SiteClient();
            string email = "s" + Unique() + "@example.com";
            site.Get("/home");
            Assert.Contains("Thank you for subscribing.", site.Post(Fields("txtNameSubscribe", "Sub", "txbEmailSubscribe", email), "btnSubscribe"));

            site.Get("/unsubscribe-me");
            Assert.Contains("You have been unsubscribed successfully.", site.Post(Fields("txbEmail", email), "btnUnsubscribe"));
        }

        [Fact]
        public void AdministratorReachesAdminAndNormalUserIsSentHome()
        {
            SiteClient admin = SignInAsAdministrator();
            Assert.EndsWith("/Admin.aspx", admin.Url);
            Assert.Contains("<h2>Administration</h2>", admin.Html);

            SiteClient user = new SiteClient();
            string password = "Pw#" + Unique();
            string email = Register(user, password);
            // An ordinary user who uses the administration sign-in ends up on /home instead of
            // Admin.aspx.
            Assert.EndsWith("/home", SignInAsAdministrator(email, password).Url);
        }

        [Fact]
        public void AdminUsersSendsAVisitorToSignInAndANonAdministratorOn()
        {
            SiteClient site = new SiteClient();
            site.Get("/Admin_Users.aspx");
            Assert.EndsWith("/admin", site.Url);
            Assert.Contains("name=\"txtPassword\"", site.Html);

            // a signed-in user without the permission is sent on to Admin.aspx (which sends them home), not to the error page
            string password = "Pw#" + Unique();
            // Register returns the email, so the user signs in with the account just made.
            SignIn(site, Register(site, password), password);
            site.Get("/Admin_Users.aspx");
            Assert.EndsWith("/home", site.Url);

            // and so is their postback of such a page's form
            SiteClient admin = SignInAsAdministrator();
            foreach (string page in new[] { "/Admin_Canvas.aspx", "/Admin_Surface.aspx", "/Admin_Templates.aspx", "/Admin_Users.aspx", "/Medical_Doctors.aspx", "/Medical_Symptoms.aspx" })
            {
                // The non-administrator's client is given the form the administrator was shown and
                // posts it back as its own session, so each page must reject the postback too, not
                // only the Get.
                site.Html = admin.Get(page);
                site.Post(null);
                Assert.EndsWith("/home", site.Url);
            }
        }

        [Fact]
        public void CustomersSendsEvenTheAdministratorAway()
        {
            SiteClient site = SignInAsAdministrator();
            // The administrator asked for Admin_Customers.aspx ends on Admin.aspx without the
            // Customers heading.
            string html = site.Get("/Admin_Customers.aspx");
            // /admin sends a signed-in administrator on to Admin.aspx
            Assert.EndsWith("/Admin.aspx", site.Url);
            Assert.DoesNotContain("<h2>Customers</h2>", html);
        }

        [Fact]
        public void SetupControlSavesAChangedField()
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/Admin_Setup.aspx");
            // The original subject is kept so the test can put it back at the end; the setup row
            // is shared by the whole collection.
            string before = site.FormFields()[site.Name("txtEmailSubjectStatement")];
            string subject = "Statement " + Unique();
            Assert.Contains("The setup was saved.", site.Post(Fields("txtEmailSubjectStatement", subject), "btnSave"));

            site.Get("/Admin_Setup.aspx");
            Assert.Equal(subject, site.FormFields()[site.Name("txtEmailSubjectStatement")]);

            // an administrator who is not set up can't save it by posting the page back
            string email = "n" + Unique() + "@example.com";
            // The new administrator's row is marked as not set up before that user signs in.
            Scalar("update pal_User set isSetup = 0 where recId = @p0", CalendarTests.NewAdministrator(email));
            SiteClient notSetUp = SignInAsAdministrator(email);
            // This user posts the page the set-up administrator rendered, so the save is judged by
            // who posts it.
            notSetUp.Html = site.Html;
            notSetUp.Post(Fields("txtEmailSubjectStatement", "Not " + subject), "btnSave");
            // The database still holds the first subject, so the second save was ignored.
            Assert.Equal(subject, Scalar("select emailSubjectStatement from pal_Setup"));
            site.Post(Fields("txtEmailSubjectStatement", before), "btnSave");
        }

        [Fact]
        public void LogOutEndsTheSession()
        {
            SiteClient site = new SiteClient();
            // The seeded administrator's username label reads "Site".
            Assert.Equal("Site", SignedInName(SignIn(site, AdminEmail, AdminPassword)));
            string html = site.Click("lnkLogOut");
            Assert.Null(SignedInName(html));
            Assert.Contains("<a href=\"#modLogin\">Login</a>", html);

            // After logging out, the administration page sends the visitor to the /admin sign-in.
            site.Get("/Admin.aspx");
            Assert.EndsWith("/admin", site.Url);
        }

        // Rules the jobs rest on

        [Fact]
        public void RegistrationNeedsTheTermsAndAnUnusedEmail()
        {
            // the page's check: the Register button is disabled (a browser can't press it) until the terms are accepted
            SiteClient site = new SiteClient();
            site.Get("/home");
            // The rendered btnRegister input tag is checked for the disabled attribute before any
            // postback.
            Assert.Contains("disabled", Regex.Match(site.Html, "<input[^>]*btnRegister[^>]*>").Value);

            string email = Register(new SiteClient(), "Pw#" + Unique());
            SiteClient again = new SiteClient();
            // A second registration with the same email, from a separate client, must fail and
            // leave that client signed out.
            Register(again, "Pw#" + Unique(), email);
            Assert.Contains("A user already exists with this email address", again.Html);
            Assert.Null(SignedInName(again.Html));
        }
    }
}
