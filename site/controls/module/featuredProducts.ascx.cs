/*
 * Shows active featured products in a repeater and turns link clicks in it into redirects to a
 * product or category page. Page_Load binds the repeater on every request, postbacks included, so
 * the list is read again from the data layer each time. The click handlers parse a numeric id from
 * the clicked LinkButton's CommandArgument, look up the matching record and redirect to a path
 * built from its lowercased name. Any exception goes to the shared handler with the session user,
 * followed by a redirect to /error.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using framework_library;
using framework_business;

public partial class controls_module_featuredProducts : System.Web.UI.UserControl
{
    protected Repeater rptFeaturedProducts;

    #region private

    private void BindFeaturedProducts()
    {
        try
        {
            // Criteria fields and values pair by position, so this selects isActive=1 and
            // isFeatured=1, with the newest records first through the recId DESC order.
            ArrayList arFeatured = xData.GetTypedByCriteriaSpecific("recId", typeof(oProduct), "isActive,isFeatured", "1,1", "recId DESC", "pal_", false);
            rptFeaturedProducts.DataSource = arFeatured;
            rptFeaturedProducts.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("featured products:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            // Passing false lets the response go on instead of ending the request, so the rest of
            // the page lifecycle still runs after the redirect.
            Response.Redirect("/error", false);
        }
    }

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            BindFeaturedProducts();
        }
        catch (Exception ex)
        {
            exception.HandleException("featured products:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkViewRange_Click(object sender, EventArgs e)
    {
        try
        {
            // Only a LinkButton sender is handled; any other control type falls through with no
            // redirect.
            if (sender.GetType() == typeof(LinkButton))
            {
                // A non-numeric CommandArgument makes Parse throw, which lands in the catch and
                // sends the browser to /error.
                int categoryId = Int32.Parse(((LinkButton)sender).CommandArgument);
                foreach (oProductCategory pc in xData.GetTypedByCriteriaSpecific("recId", typeof(oProductCategory), "recId", categoryId.ToString(), "", "pal_", false))
                    Response.Redirect("/products/" + pc.name.ToLower(), false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("featured products:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkViewProduct_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int productId = Int32.Parse(((LinkButton)sender).CommandArgument);
                foreach (oProduct oP in xData.GetTypedByCriteriaSpecific("recId", typeof(oProduct), "recId", productId.ToString(), "", "pal_", false))
                {
                    // The break stops after the first match, so a single redirect is issued even
                    // if several records share the id.
                    Response.Redirect("/product/" + oP.name.ToLower(), false);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("featured products:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #region properties

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }

    #endregion
}
