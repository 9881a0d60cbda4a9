/*
 * Drives the public shop pages without signing in: a content page, the voucher category and
 * product pages, and the cart through to a submitted quote request. AddToCart posts the add button
 * that follows a product's name on the category page, and expects to land on /my-cart. Per-row
 * controls are found with NameAfter, which searches the last page only after a given text. The
 * cart test then checks the stored order total in pal_Order and the two mails that carry the order
 * reference in brackets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static tests.SiteClient;

namespace tests
{
    /// <summary>The shop jobs: a canvas page, the product pages (Products.aspx) and the cart (controls/module/cart.ascx).</summary>
    public class ShopTests
    {
        /// <summary>The full name of the first field ending with id after the text `after` on the last page.</summary>
        private static string NameAfter(SiteClient site, string after, string id)
        {
            // The search is ordinal. A text that isn't found fails the test with the page's URL
            // rather than throwing.
            int from = site.Html.IndexOf(after, StringComparison.Ordinal);
            Assert.True(from >= 0, after + " not on " + site.Url);
            // Searching only the part of the page after the text ties the control to that row. For
            // example, the first $txbQty after Voucher 250 belongs to that line, not to Voucher
            // 100's.
            Match m = Regex.Match(site.Html.Substring(from), "name=\"([^\"]*\\$" + id + ")\"");
            Assert.True(m.Success, "no " + id + " after " + after);
            return m.Groups[1].Value;
        }

        private static void AddToCart(SiteClient site, string product)
        {
            site.Get("/products/vouchers");
            // Passing the full name as the button makes Post send it as the pressed submit.
            site.Post(null, NameAfter(site, product, "btnAddToCart"));
            Assert.EndsWith("/my-cart", site.Url);
        }

        private static Dictionary<string, string> Details(string email)
        {
            // These are the buyer details the cart form takes. Only the email varies, and it is
            // what finds the order and the buyer's mail.
            return Fields("txbCartName", "Ann", "txbCartLastName", "Buyer", "txbCartEmail", email, "txbCartTelephone", "0123");
        }

        [Fact]
        public void CanvasShowsItsContentWithTheWebAddress()
        {
            SiteClient site = new SiteClient();
            site.Get("/pages/home");
            // The site address must appear both as the link target with /home and as the link
            // text, and no {WebAddress} text may be left.
            Assert.Contains("Find us at <a href=\"" + SiteClient.Address + "/home\">" + SiteClient.Address + "</a>", site.Html);
            Assert.DoesNotContain("{WebAddress}", site.Html);
        }

        [Fact]
        public void CategoryPageListsItsProductsAndProductPageShowsOne()
        {
            SiteClient site = new SiteClient();
            site.Get("/products/vouchers");
            Assert.Contains("Gift Vouchers", site.Html);
            Assert.Contains("A gift voucher to the value of 100.", site.Html);
            Assert.Contains("A gift voucher to the value of 250.", site.Html);

            // %20 encodes the space in the product name.
            site.Get("/product/voucher%20250");
            Assert.Contains("A gift voucher to the value of 250.", site.Html);
            Assert.DoesNotContain("A gift voucher to the value of 100.", site.Html);
        }

        [Fact]
        public void CartOrderIsStoredWithItsTotalAndMailed()
        {
            string email = "buyer" + Unique() + "@example.com";
            DateTime start = DateTime.Now;
            SiteClient site = new SiteClient();
            AddToCart(site, "Voucher 100");
            AddToCart(site, "Voucher 250");
            // 100 + 250 = 350.00.
            Assert.Contains("350.00", site.Html);

            // A quantity of 3 for Voucher 250 with Voucher 100 still in the cart gives 3 × 250 +
            // 100 = 850.00. Removing Voucher 100 below leaves 750.00, the total stored with the
            // order.
            site.Post(Fields(NameAfter(site, "Voucher 250", "txbQty"), "3"), NameAfter(site, "Voucher 250", "btnUpdate"));
            Assert.Contains("850.00", site.Html);
            site.Click("lnkRemove", after: "Voucher 100");
            Assert.DoesNotContain("Voucher 100", site.Html);

            Dictionary<string, string> details = Details(email);
            // Ticking chkTerms is posted as an auto-postback along with the details. The returned
            // page must render btnSubmit without disabled.
            details["chkTerms"] = "on";
            site.Post(details, eventTarget: "chkTerms");
            Assert.DoesNotContain("disabled", Regex.Match(site.Html, "<input[^>]*btnSubmit[^>]*>").Value);
            // With no fields given, Post resends the details from the inputs of the page that the
            // previous post returned.
            site.Post(null, "btnSubmit");
            Assert.Contains("your quote request was sent", site.Html);

            const string order = "from pal_Order o join pal_User u on u.recId = o.userId where u.email = @p0 and o.orderSent = 1";
            Assert.Equal(750.00m, Scalar("select o.orderTotal " + order, email));
            // The order reference picks this order's mails out of everything in the folder since
            // the start time.
            string orderRef = (string)Scalar("select o.orderRef " + order, email);
            List<string> mails = SiteClient.MailsSince(start).Where(m => m.Contains("[" + orderRef + "]")).ToList();
            // Exactly two mails are expected: one to the office address and one to the buyer.
            Assert.Equal(2, mails.Count);
            string office = Assert.Single(mails, m => m.Contains("To: admin@example.com"));
            Assert.Single(mails, m => m.Contains("To: " + email));
            // The mail body is base64, so MailBody decodes it before the product and the total are
            // looked for.
            Assert.Contains("Voucher 250", MailBody(office));
            Assert.Contains("750.00", MailBody(office));
        }

        [Fact]
        public void SubmittingWithoutAcceptingTheTermsIsRefused()
        {
            SiteClient site = new SiteClient();
            AddToCart(site, "Voucher 100");
            // The page's check: Submit stays disabled (a browser can't press it) until the terms are accepted.
            Assert.Contains("disabled", Regex.Match(site.Html, "<input[^>]*btnSubmit[^>]*>").Value);
        }
    }
}
